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
        /// Number to base 36 text; 0 gives "0".
        /// </summary>
        public static string NumberToBase36( long number )
        {
            StringBuilder builder = new StringBuilder();
            do
            {
                builder.Insert( 0, kDigits[ (int)( number % 36 ) ] );
                number /= 36;
            }
            while( number > 0 );
            return builder.ToString();
        }

        /// <summary>
        /// Base 36 text to number, letters in either case; text that is not base 36 gives 0.
        /// </summary>
        public static long Base36ToNumber( string text )
        {
            long result = 0;
            foreach( char c in ( text ?? "" ).Trim().ToUpperInvariant() )
            {
                int digit = kDigits.IndexOf( c );
                if( digit < 0 )
                {
                    return 0;
                }
                result = result * 36 + digit;
            }
            return result;
        }
    }
}
