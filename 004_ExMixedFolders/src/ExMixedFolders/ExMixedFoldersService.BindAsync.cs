/*
 * Binds an Exchange calendar appointment by id under a transient-fault retry policy labelled with
 * info or the service host. A retry handler is attached only for this call; failures other than a
 * missing mailbox are logged, and all failures are rethrown.
 */
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Practices.TransientFaultHandling;
using System;
using System.Configuration.Install;
using System.Linq;
using System.Management;
using System.ServiceProcess;
using System.Threading.Tasks;


namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        public static async Task<Appointment> BindAsync(ExchangeService s, ItemId id, PropertySet pset, string info = "")
        {
            // A null or empty label falls back to the endpoint host, so log lines still name the
            // server.
            if (String.IsNullOrEmpty(info))
                info = s.Url.Host;

            Appointment output = null;
            var policy = Helper.RetryFactory.MakeEWSRetryPolicyL3(String.Concat(StringLib.calendar_bind_appointment_id_, info));
            policy.Retrying += Helper.RetryFactory.policy_Retrying;
            try
            {
                // Bind runs synchronously inside the lambda, so each retry repeats the whole bind.
                output = await policy.ExecuteAsync(() => System.Threading.Tasks.Task.FromResult(Appointment.Bind(s, id, pset)));
            }
            catch (Exception ex)
            {
                if (!(ex is ServiceResponseException && ((ServiceResponseException)ex).ErrorCode == ServiceError.ErrorNonExistentMailbox))
                    Logging.Logger.Log(StringLib.error, String.Format(StringLib.calendar_bind_unexhandled_exception_q_, s.Url.Host, ex.Message), Logging.Logger.loglevel.info);
                throw;
            }
            finally
            {
                // Runs whether the bind succeeds or throws.
                policy.Retrying -= Helper.RetryFactory.policy_Retrying;
            }
            return output;
        }
    }
}
