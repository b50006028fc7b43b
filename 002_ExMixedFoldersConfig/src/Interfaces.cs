/*
 * Declares the two mailbox types, Unspecific and Archive.
 */
using System.ServiceModel;

namespace ExMixedFoldersConfig
{
    public enum MailboxTypeEnum
    {
        /// <summary>
        /// First member is zero, so it is the default of an unset value.
        /// </summary>
        Unspecific,
        Archive
    }
}
