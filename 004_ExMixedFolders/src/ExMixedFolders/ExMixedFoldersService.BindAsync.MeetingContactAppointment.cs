/*
 * Binds Exchange meeting messages, contacts and appointments by item id through EWS, wrapping each
 * bind in a retry policy built by RetryFactory. Each method takes the service URL's host as the
 * label when none is given, and subscribes the shared Retrying handler while the policy runs. The
 * synchronous EWS Bind runs on a thread-pool task so the caller can await it. Contact and
 * appointment binds add a second pass: when the server reports ErrorObjectTypeChanged, they change
 * the base set of the caller's property set and bind again under a new policy.
 */
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Timers;
using ExMixedFolders.Helper;
using ExMixedFolders.Logging;
using Exc = Microsoft.Exchange.WebServices.Data;
using System.Management;
using Newtonsoft.Json.Linq;

namespace ExMixedFolders
{
    public partial class ExMixedFoldersService : ServiceBase
    {
        /// <summary>
        /// Retries the bind under a policy named Constants.ExRetryBind plus the label; an exception
        /// left once the policy gives up reaches the caller, with no fallback pass as in the
        /// contact and appointment binds.
        /// </summary>
        private static async Task<Exc.MeetingMessage> MeetingMessageBindAsync(Exc.ExchangeService s, Exc.ItemId id, Exc.PropertySet pset, string info)
        {
            // A null or empty label falls back to the host of the service URL, so the policy name
            // becomes Constants.ExRetryBind followed by that host name.
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;
            Exc.MeetingMessage Result;
            var policy = RetryFactory.MakeEWSRetryPolicyL3(Constants.ExRetryBind + info);
            policy.Retrying += RetryFactory.policy_Retrying;
            Result = await policy.ExecuteAsync<Exc.MeetingMessage>(
                async () =>
                {
                    // Bind is synchronous; Task.Run moves it off the calling thread so the policy
                    // can await it.
                    return  (Exc.MeetingMessage)(await Task.Run(() => Exc.MeetingMessage.Bind(s,id,pset)));
                });
            policy.Retrying -= RetryFactory.policy_Retrying;
            return Result;
        }
        /// <summary>
        /// Binds a contact with the caller's property set; on ErrorObjectTypeChanged it binds once
        /// more with an IdOnly base set, and any other error propagates.
        /// </summary>
        private static async Task<Exc.Contact> ContactItemBindAsync(Exc.ExchangeService s, Exc.ItemId id, Exc.PropertySet pset, string info)
        {
            if (string.IsNullOrEmpty(info))
                info = s.Url.Host;
            bool IsRetry = false;
            Exc.Contact Result = null;
            var policy = RetryFactory.MakeEWSRetryPolicyL3(Constants.ExRetryBind + info);
            policy.Retrying += RetryFactory.policy_Retrying;
            try
            {
                Result = await policy.ExecuteAsync<Exc.Contact>(
                    () => {
                        return Task.Run<Exc.Contact>(()=>Exc.Contact.Bind(s, id,pset)); 
                    }
                );
            }
            catch (Exc.ServiceResponseException srex)
            {
                // Need to see if this is a greedy bind issue or something else
                if (srex.Response.ErrorCode == Exc.ServiceError.ErrorObjectTypeChanged)
                {
                    // Only this error code is absorbed; the fallback bind runs after the finally
                    // block below, and other service errors are rethrown unchanged.
                    IsRetry = true;
                }
                else
                    throw;
            }
            catch (Exception ex)
            {
                // Only exceptions other than ServiceResponseException get here, because the catch
                // above takes those; they are logged at info level under the #Fatal key and
                // rethrown.
                if (!(ex is Exc.ServiceResponseException) || (((Exc.ServiceResponseException)ex).ErrorCode != Exc.ServiceError.ErrorInvalidPropertyStateTypeMismatch))
                    Logger.Log(Constants.ExRetryBind+"#Fatal", string.Format("Failed to bind contact object for {0} because {1}", s.Url.Host, ex.Message), Logger.loglevel.info);
                throw; 
            }
            finally
            {
                // Runs on success and on every failure of the first bind, so the first policy
                // never keeps the handler.
                policy.Retrying -= RetryFactory.policy_Retrying;
            }

            if (IsRetry)
            {
                // The fallback policy name ends in the fixed suffix "retry" without the label,
                // unlike the appointment path.
                policy = RetryFactory.MakeEWSRetryPolicyL3(Constants.ExRetryBind + "retry");
                policy.Retrying += RetryFactory.policy_Retrying;
                Result = await policy.ExecuteAsync<Exc.Contact>(
                    () => {
                        Logger.Log(Constants.ExRetryBind + "retry", "Attempting to bind contact without MimeContent", Logger.loglevel.info);

                        // This assignment and the log run inside the lambda, so they repeat on
                        // each retry attempt; the caller's PropertySet object keeps IdOnly as its
                        // base set afterwards, while any additional properties it lists are still
                        // requested.
                        pset.BasePropertySet = Exc.BasePropertySet.IdOnly;
                        return Task.Run<Exc.Contact>(()=>Exc.Contact.Bind(s, id, pset));
                    }
                );
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
            return Result;
        }

        /// <summary>
        /// Same two-pass scheme as the contact bind, but the fallback requests FirstClassProperties
        /// and its policy name includes the label.
        /// </summary>
        private static async Task<Exc.Appointment> AppointmentItemBindAsync(Exc.ExchangeService s, Exc.ItemId id, Exc.PropertySet pset, string info)
        {
            if(string.IsNullOrEmpty(info))
                info = s.Url.Host;
            bool IsRetry = false;
            Exc.Appointment Result=null;
            var policy = RetryFactory.MakeEWSRetryPolicyL3(Constants.ExRetryBind + info);
            policy.Retrying += RetryFactory.policy_Retrying;
            try
            {
                Result=await policy.ExecuteAsync<Exc.Appointment>(
                    () =>
                    {
                        return Task.Run<Exc.Appointment>(() => Exc.Appointment.Bind(s, id, pset));
                    }
                );
            }
            catch (Exc.ServiceResponseException srex)
            {
                // Need to see if this is a greedy bind issue or something else
                if (srex.Response.ErrorCode== Exc.ServiceError.ErrorObjectTypeChanged)
                {
                    IsRetry = true;
                }
                else
                    throw;
            }
            catch (Exception ex)
            {
                if(!(ex is Exc.ServiceResponseException) || (((Exc.ServiceResponseException)ex).ErrorCode!= Exc.ServiceError.ErrorInvalidPropertyStateTypeMismatch))
                    Logger.Log(Constants.ExRetryBind+"#Fatal", string.Format("Failed to bind {0} object for {1} because {2}", "appointment", s.Url.Host, ex.Message), Logger.loglevel.info);
                throw;   
            }
            finally
            {
                policy.Retrying -= RetryFactory.policy_Retrying;
            }

            if (IsRetry)
            {
                policy = RetryFactory.MakeEWSRetryPolicyL3(Constants.ExRetryBind + "retry" + info);
                policy.Retrying += RetryFactory.policy_Retrying;
                Result = await policy.ExecuteAsync<Exc.Appointment>(
                    () => {
                        Logger.Log(Constants.ExRetryBind + "retry", "Attempting to bind appointment without MimeContent", Logger.loglevel.info);

                        // Unlike the contact fallback, this still asks for first-class properties;
                        // the caller's property set is again changed and keeps this base set after
                        // the method returns.
                        pset.BasePropertySet = Exc.BasePropertySet.FirstClassProperties;
                        return Task.Run<Exc.Appointment>(() => Exc.Appointment.Bind(s, id,pset));
                    }
                );
                policy.Retrying -= RetryFactory.policy_Retrying;
            }
            return Result;
        }
    }


}
