// Stand-in for Dynastream's ANT_Managed_Library (the ANT .NET library): the types that the scripts name
// (BackgroundScanning holds fields of them) and nothing else; nothing of the library is called.
namespace ANT_Managed_Library
{
    public class ANT_Device
    {
    }

    public class ANT_Channel
    {
    }

    public struct ANT_ChannelID
    {
    }

    public class ANT_Response
    {
    }

    public class ANT_ReferenceLibrary
    {
        public enum ChannelType
        {
        }

        public enum ChannelTypeExtended
        {
        }
    }
}
