using System;
using System.Text;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// Converts IDs to and from the base 36 text (digits 0-9 then letters A-Z) that Cyrano sends
    /// over the network.
    /// </summary>
    public static class Base36
    {
        private const string kDigits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// Number to base 36 text; 0 gives "0" and a negative number gets a leading '-'.
        /// </summary>
        public static string NumberToBase36( long number )
        {
            if( number == 0 )
            {
                return "0";
            }

            StringBuilder builder = new StringBuilder();
            ulong value = ( number < 0 ) ? (ulong)( -( number + 1 ) ) + 1 : (ulong)number;
            while( value > 0 )
            {
                builder.Insert( 0, kDigits[ (int)( value % 36 ) ] );
                value /= 36;
            }

            if( number < 0 )
            {
                builder.Insert( 0, '-' );
            }
            return builder.ToString();
        }

        /// <summary>
        /// Base 36 text to number, letters in either case; text that is not base 36 gives 0.
        /// </summary>
        public static long Base36ToNumber( string text )
        {
            if( string.IsNullOrWhiteSpace( text ) )
            {
                return 0;
            }

            text = text.Trim().ToUpperInvariant();
            bool negative = text.StartsWith( "-", StringComparison.Ordinal );
            long result = 0;
            for( int i = negative ? 1 : 0; i < text.Length; i++ )
            {
                int digit = kDigits.IndexOf( text[ i ] );
                if( digit < 0 )
                {
                    return 0;
                }
                result = unchecked( result * 36 + digit );
            }
            return negative ? -result : result;
        }
    }
}
