namespace Common
{
    /// <summary>Names of the PinMast table and its columns.</summary>
    public class PinMast
    {
        public const string TABLE = "PinMast";
        public const string PINMASTID_FLD = "PinMastId";
        public const string POST_FLD = "Post";
    }

    /// <summary>Names of the PlaceMast table and its columns.</summary>
    public class PlaceMast
    {
        public const string TABLE = "PlaceMast";
        public const string PLACEMASTID_FLD = "PlaceMastId";
        public const string PLACENAME_FLD = "PlaceName";
        public const string PLACEPARENTID_FLD = "PlaceParentId";
        public const string TNO_FLD = "TNo";
    }

    /// <summary>Names of the LogMast table and its columns.</summary>
    public class LogMast
    {
        public const string TABLE = "LogMast";
        public const string LOGDESC_FLD = "LogDesc";
    }
}
