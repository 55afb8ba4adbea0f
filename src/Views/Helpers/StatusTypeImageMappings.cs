using Utils;
using WpfUtil.Collections;

namespace iBardWpfClient.Views.Helpers
{
    /// <summary>
    /// Class used to map StatusTypes IBard enum values on their images
    /// </summary>
    public class StatusTypeImageMappings: EnumToTextMappings<StatusTypes>
    {

    }

    /// <summary>
    /// Class used to map StatusTypes IBard enum values on their images
    /// </summary>
    public class StatusTypeImageMapping : EnumToTextMapping<StatusTypes>
    {
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public StatusTypeImageMapping()
        {

        }

        /// <summary>
        /// Constructor with parameters
        /// </summary>
        /// <param name="key">StatusType enum</param>
        /// <param name="path">Image path</param>
        public StatusTypeImageMapping(StatusTypes key, string path) : base(key, path)
        {

        }
    }
}
