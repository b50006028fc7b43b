using System.ServiceModel;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// To Wcf Service, delivering Progress- and Statusinformations to the MixConfig progam
    /// (the one contract of the service, which sends, and of the configuration window, which hosts it)
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/ExServiceInformation")] 
    public interface IExServiceInformation
    {
        [OperationContract]
        void serviceStatusInformation(string id, string logtext, bool isError);

        [OperationContract]
        void jobProgress(string mixid, int progress);
    }
}
