/*
 * Configures a read-only DataGridView that shows one object per row, and keeps each column linked
 * to a GridColumnID value stored in the column's Tag. InitializeGrid must run first, since every
 * other method uses the grid it stores. Columns are then added, rows are made with CreateRow and
 * filled by column ID with SetCellValue. The grid's paint, click and sort events are handled here:
 * button columns are painted with a centred image, clicks on them raise RowButtonClicked, and
 * sorting uses strip-number order for the Strip column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace DorsaRen
{
    internal class GridManager
    {
        /// <summary>
        /// Image drawn in each button column, keyed by the column's ID; the painter looks it up for
        /// every button cell it draws.
        /// </summary>
        Dictionary<GridColumnID, Image> m_images = new Dictionary<GridColumnID, Image>();
        DataGridView m_grid;

        public void InitializeGrid( DataGridView grid )
        {
            m_grid = grid;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.MultiSelect = false;
            grid.AllowUserToOrderColumns = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            // The grid never edits cells itself, which is why OnCellClick toggles checkbox cells
            // by hand.
            grid.EditMode = DataGridViewEditMode.EditProgrammatically;
            grid.Font = new Font( FontFamily.GenericSansSerif, 10.0f, FontStyle.Regular, GraphicsUnit.Pixel );
            grid.RowTemplate.Height = 24;
            grid.ColumnHeadersHeight = 28;
            grid.ShowCellToolTips = false;
            grid.ShowCellErrors = false;
            grid.ShowEditingIcon = false;
            grid.ShowRowErrors = false;
            grid.GridColor = SystemColors.ControlLight;
            grid.AllowUserToResizeRows = false;
            grid.AllowUserToResizeColumns = false;
            grid.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;
            grid.RowHeadersVisible = false;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            // This later assignment overrides the one above, so columns end up user-resizable;
            // button columns opt out through their own Resizable setting.
            grid.AllowUserToResizeColumns = true;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            grid.CellClick += OnCellClick;
            grid.CellPainting += OnGridCellPainting;
            grid.SortCompare += OnSortCompare;
        }

        /// <summary>
        /// Raised with the clicked row and the button column's ID; the row's Tag holds the object
        /// that was passed to CreateRow.
        /// </summary>
        public delegate void RowButtonClickFunc( DataGridViewRow row, GridColumnID colID );
        public event RowButtonClickFunc RowButtonClicked;

        /// <summary>
        /// Adds a frozen, fixed-width button column as wide as the row height, so its cells are
        /// square: 24 by 24 with the template set in InitializeGrid. Adding the same ID again
        /// replaces its image but also adds a second column.
        /// </summary>
        public void AddButtonColumn( GridColumnID colID, Image img )
        {
            var buttonColumn = new DataGridViewButtonColumn();
            buttonColumn.Name = Enum.GetName( typeof( GridColumnID ), colID );
            buttonColumn.HeaderText = "";
            buttonColumn.Tag = colID;
            buttonColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            buttonColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            buttonColumn.Resizable = DataGridViewTriState.False;
            buttonColumn.Width = m_grid.RowTemplate.Height;
            buttonColumn.Frozen = true;
            m_images[colID] = img;

            m_grid.Columns.Add( buttonColumn );
        }

        /// <summary>
        /// The column is named by its display text, while button columns are named after the enum
        /// value. Automatic sort mode lets a header click sort, and the comparison goes through
        /// OnSortCompare.
        /// </summary>
        public void AddTextColumn( GridColumnID colID, string colName )
        {
            DataGridViewTextBoxColumn textColumn = new DataGridViewTextBoxColumn();
            textColumn.Name = colName;
            textColumn.HeaderText = colName;
            textColumn.Tag = colID;
            textColumn.ReadOnly = true;
            textColumn.SortMode = DataGridViewColumnSortMode.Automatic;

            m_grid.Columns.Add( textColumn );
        }

        /// <summary>
        /// Switches the column to fill mode, so it takes a share of the leftover width in
        /// proportion to its weight; an unknown ID is ignored.
        /// </summary>
        public void SetColumnFillWeight( GridColumnID colID, int weight )
        {
            DataGridViewColumn col = GetColumn( colID );
            if ( col != null )
            {
                col.FillWeight = weight;
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        /// <summary>
        /// Replaces the grid's default comparison for every sort. Strip cells are compared as text
        /// with StripNumComparer. Other columns compare the values directly when both are
        /// IComparable, and otherwise compare their text case-insensitively, with null treated as
        /// an empty string.
        /// </summary>
        private void OnSortCompare(object sender, DataGridViewSortCompareEventArgs e )
        {
            if ( (GridColumnID)e.Column.Tag == GridColumnID.Strip )
            {
                StripNumComparer cmp = new StripNumComparer();
                e.SortResult = cmp.Compare( e.CellValue1?.ToString() ?? "", e.CellValue2?.ToString() ?? "" );
            }
            else
            {
                IComparable cmp1 = e.CellValue1 as IComparable;
                IComparable cmp2 = e.CellValue2 as IComparable;

                if ( cmp1 != null && cmp2 != null )
                {
                    e.SortResult = cmp1.CompareTo( cmp2 );
                }
                else
                {
                    string val1 = e.CellValue1 == null ? "" : e.CellValue1.ToString();
                    string val2 = e.CellValue2 == null ? "" : e.CellValue2.ToString();
                    e.SortResult = String.Compare( val1, val2, StringComparison.OrdinalIgnoreCase );
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Both lookups cast every column's Tag to GridColumnID, so each column in the grid has to
        /// be added through this class. They return the first match, or else null and -1
        /// respectively.
        /// </summary>
        private DataGridViewColumn GetColumn( GridColumnID colID )
        {
            foreach ( DataGridViewColumn col in m_grid.Columns )
            {
                if ( (GridColumnID)col.Tag == colID ) return col;
            }
            return null;
        }

        private int GetColumnIndex( GridColumnID colID )
        {
            for ( int ii = 0; ii < m_grid.Columns.Count; ii++ )
            {
                if ( (GridColumnID)m_grid.Columns[ii].Tag == colID ) return ii;
            }
            return -1;
        }

        /// <summary>
        /// Creates cells that match the grid's columns at the time of the call, so columns must be
        /// added first. The row is not added to the grid; the caller does that. The Tag is what
        /// GetRowFor and RowButtonClicked handlers use to find the object.
        /// </summary>
        public DataGridViewRow CreateRow( Object obj )
        {
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(  m_grid );
            row.Tag = obj;
            row.Height = m_grid.RowTemplate.Height;
            
            return row;
        }
 
        /// <summary>
        /// An unknown column ID leaves the row unchanged.
        /// </summary>
        public void SetCellValue<T>( DataGridViewRow row, GridColumnID colID, T val )
        {
            int col = GetColumnIndex( colID );
            if ( col != -1 )
            {
                row.Cells[col].Value = val;
            }
        }

        /// <summary>
        /// Header cells, with index -1, keep default painting. For a button cell, the normal
        /// background and button are painted first, then the column's image at half the cell size,
        /// centred. A 24 by 24 cell therefore gets a 12 by 12 image offset 6 pixels from its
        /// top-left corner.
        /// </summary>
        private void OnGridCellPainting( object sender, DataGridViewCellPaintingEventArgs e )
        {
            e.Handled = false;
            if ( e.ColumnIndex < 0 || e.RowIndex < 0 ) return;

            DataGridViewColumn col = m_grid.Columns[e.ColumnIndex];
            if ( col is DataGridViewButtonColumn)
            {
                var colID = (GridColumnID)col.Tag;
                var img = m_images[colID];

                e.Paint( e.CellBounds, DataGridViewPaintParts.All );
                float wid = e.CellBounds.Width * 0.5f;
                float hgt = e.CellBounds.Height * 0.5f;
                var left = (int)(e.CellBounds.Left + (e.CellBounds.Width - wid) / 2.0f);
                var top = (int)(e.CellBounds.Top + (e.CellBounds.Height - hgt) / 2.0f);
                e.Graphics.DrawImage( img, left, top, wid, hgt );
                e.Handled = true;
            }
        }

        private void OnCellClick( object sender, DataGridViewCellEventArgs e )
        {
            if ( e.ColumnIndex < 0 || e.RowIndex < 0 ) return;

            DataGridViewCell cell = m_grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if ( cell is DataGridViewCheckBoxCell )
            {
                // An empty checkbox cell becomes true on its first click, and a filled one is
                // flipped.
                if ( !m_grid.ReadOnly )
                {
                    if ( cell.Value == null )
                    {
                        cell.Value = true;
                    }
                    else
                    {
                        cell.Value = !(bool)cell.Value;
                    }
                }
            }
            else if ( cell is DataGridViewButtonCell )
            {
                // Handlers receive the column's ID from its Tag, not the column index.
                GridColumnID colID = (GridColumnID)m_grid.Columns[e.ColumnIndex].Tag;
                if ( RowButtonClicked != null )
                {
                    RowButtonClicked( m_grid.Rows[e.RowIndex], colID );
                }
            }
        }


        public void SetCellBackgroundColor( DataGridViewRow row, GridColumnID colID, Color bgColor )
        {
            if ( row == null ) return;

            DataGridViewColumn col = GetColumn( colID );
            if ( col != null )
            {
                row.Cells[col.Index].Style.BackColor = bgColor;
            }
        }
        /// <summary>
        /// Finds the first row whose Tag is the same object, since == on a class-constrained type
        /// parameter compares references. Returns null when no row matches.
        /// </summary>
        public DataGridViewRow GetRowFor<T>( T obj ) where T : class
        {
            foreach ( DataGridViewRow row in m_grid.Rows )
            {
                if ( row.Tag as T == obj ) return row;
            }
            return null;
        }
    }
}
