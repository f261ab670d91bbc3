using System.Text;
using ValneTix.Api.v1;

namespace DorsaRen
{
    /// <summary>
    /// Utility class that builds a string description from an Event API object,
    /// by combining several fields.  
    /// </summary>
    public static class EventNameBuilder
    {
        #region public

        /// <summary>
        /// Function to create a human readable Event Name string from the Rating, AgeClass, and Weapon
        /// </summary>
        /// <param name="ev">An Event object from the ValneTix API</param>
        /// <returns>A string containing a human readable Event Name</returns>
        public static string BuildEventName(Event ev)
        {
            // A null event gives an empty name.
            if (ev == null)
                return "";

            // AltName, when set, replaces the whole built name.
            if (!string.IsNullOrEmpty(ev.AltName))
            {
                return ev.AltName;
            }

            // Each part that is present is followed by one space. For example, RatingLevel
            // "DivIA", AgeLimit "Junior", GenderMix "Mens" and Weapon "Foil" give "Div I-A Junior
            // Men's Foil".
            StringBuilder nameBuilder = new StringBuilder(64);

            string levelStr = BuildLevelName(ev.RatingLevel);
            if (levelStr.Length > 0)
            {
                nameBuilder.Append(levelStr);
                nameBuilder.Append(" ");
            }

            string ageStr = "";

            if (!string.IsNullOrEmpty(ev.AgeLimit))
            {
                ageStr = ev.AgeLimit;
                // "Senior" is dropped when a level or wheelchair part is present. So "DivI" with
                // "Senior" gives "Div I Men's Foil", not "Div I Senior Men's Foil".
                if (ev.AgeLimit == "Senior")
                {
                    if (!string.IsNullOrEmpty(levelStr) || ev.Wheelchair is "Combined" or "A" or "B" or "C")
                    {
                        ageStr = string.Empty;
                    }
                }
            }

            if (ageStr.Length > 0)
            {
                nameBuilder.Append(ageStr);
                nameBuilder.Append(" ");
            }

            if (!string.IsNullOrEmpty(ev.Wheelchair))
            {
                // Only these four values add wheelchair text.
                switch (ev.Wheelchair)
                {
                    case "Combined":
                        nameBuilder.Append("Parafencing ");
                        break;
                    case "A":
                        nameBuilder.Append("Parafencing (A) ");
                        break;
                    case "B":
                        nameBuilder.Append("Parafencing (B) ");
                        break;
                    case "C":
                        nameBuilder.Append("Parafencing (C) ");
                        break;
                }
            }

            if (ev.EventType == "Team")
            {
                nameBuilder.Append("Team ");
            }

            nameBuilder.Append(BuildGenderName(ev.GenderMix));
            nameBuilder.Append(" ");
            // A "SixWeapon" team type replaces the weapon with "3-Weapon".
            if (ev.TeamType == "SixWeapon")
            {
                nameBuilder.Append("3-Weapon");
            }
            else
            {
                nameBuilder.Append(ev.Weapon);
            }

            return nameBuilder.ToString();
        }

        #endregion

        #region private

        /// <summary>
        /// Create a string based on the encoded gender mix
        /// </summary>
        /// <param name="gender">encoded gender mix (e.g. Mens, Womens)</param>
        /// <returns>A more friendly string (e.g. Men's, Women's)</returns>
        static string BuildGenderName(string gender)
        {
            // An unknown code gives an empty string.
            switch (gender)
            {
                case "Mens": return "Men's";
                case "Womens": return "Women's";
                case "Mixed": return "Mixed";
                default: return "";
            }
        }

        /// <summary>
        /// Create a string based on the encoded rating level
        /// </summary>
        /// <param name="level">encoded rating level (e.g. EAndUnder, DivIA)</param>
        /// <returns>A more friendly string (e.g. E &amp; Under, Div I-A)</returns>
        static string BuildLevelName(string level)
        {
            // An unknown code gives an empty string, so the caller leaves the level out.
            switch (level)
            {
                case "Unrated": return "Unrated";
                case "EAndUnder": return "E & Under";
                case "DivIII": return "Div III";
                case "DivII": return "Div II";
                case "DivI": return "Div I";
                case "DivIA": return "Div I-A";
                default: return "";
            }
        }

        #endregion
    }
}
