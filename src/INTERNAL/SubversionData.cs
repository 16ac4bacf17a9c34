/*
 * Holds only compile-time constants (an integer, two timestamp strings, a colon-separated number
 * range and a URL) and a protected constructor that blocks direct instantiation.
 */
namespace INTERNAL
{
    class SubversionData
    {
        public const int WCREV = 597;
        public const string WCDATE = "2006/10/16 15:14:04";
        public const string WCRANGE = "578:597";
        public const string WCURL = "https://svn.sourceforge.net/svnroot/sharpmud/src/Framework/SharpMud.Server.App.Console";
        public const string WCNOW = "2006/10/16 15:17:21";

        protected SubversionData ()
        {
        }
    }
}
