using System;
using System.Linq;

namespace ValneTix.Cyrano
{
    /// <summary>
    /// Cyrano time represention, equivalent to TimeSpan, optimized for EFP code
    /// </summary>
    public class CyranoTime
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="min">Minutes</param>
        /// <param name="sec">Seconds</param>
        /// <param name="hundredths">Fractional portion</param>
        public CyranoTime( int min, int sec, int? hundredths = null )
        {
            // Totals are capped at 99:59; for example 120 minutes becomes 5999 seconds. Seconds
            // over 59 roll into minutes, so (2, 75) gives 3:15.
            m_totalSeconds = Math.Min( 60 * min + sec, kMaxSeconds );
            if( hundredths != null )
            {
                // Only the last two digits are kept, so 150 becomes 50; negative input stays
                // negative.
                m_hundredths = hundredths.Value % 100;
            }
            else
            {
                m_hundredths = null;
            }
        }

        /// <summary>
        /// Deep copy constructor
        /// </summary>
        /// <param name="origTime"></param>
        public CyranoTime( CyranoTime origTime )
        {
            m_totalSeconds = origTime.m_totalSeconds;
            m_hundredths = origTime.m_hundredths;
        }

        /// <summary>
        /// Accessor
        /// </summary>
        public int Minute { get { return m_totalSeconds / 60; } }

        /// <summary>
        /// Accessor
        /// </summary>
        public int Second { get { return m_totalSeconds % 60; } }

        /// <summary>
        /// Accessor
        /// </summary>
        public int? Hundredths { get { return m_hundredths; } }

        /// <summary>
        /// Accessor
        /// </summary>
        public int TotalSeconds { get { return m_totalSeconds; } }

        /// <summary>
        /// Convenience function to conver to string for Cyrano ToString
        /// </summary>
        /// <returns>mm:ss format, but no more than 99:59</returns>
        public override string ToString()
        {
            string fracStr = "";
            if( m_hundredths != null )
            {
                fracStr = String.Format( ".{0:00}", m_hundredths.Value );
            }

            // Minutes are not padded and seconds are padded to two digits, as in 3:00 or 0:05.45.
            return String.Format( "{0}:{1:00}{2}", Minute, Second, fracStr );
        }

        /// <summary>
        /// Cyrano supposedly can't handle >99 min. w/ leading zeros
        /// </summary>
        private const int kMaxSeconds = ( 99 * 60 + 59 );

        /// <summary>
        /// Total number of seconds
        /// </summary>
        private int m_totalSeconds;

        /// <summary>
        /// Hundredths of seconds, null if this wasn't specified
        /// </summary>
        private int? m_hundredths;
    }
}
