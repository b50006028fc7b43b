using System.ServiceModel;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// To Wcf Service, delivering Progress- and Statusinformations to the MixConfig progam
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/ExServiceInformation")] 
    public interface IExServiceInformation
    {
        [OperationContract]
        void serviceStatusInformation(string id, string logtext, bool isError);

        [OperationContract]
        void jobProgress(string mixid, int progress);
    }


    public enum MailboxTypeEnum
    {
        Unspecific,
        Archive
    }
}
