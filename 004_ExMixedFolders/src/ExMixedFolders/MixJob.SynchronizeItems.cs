using Microsoft.Exchange.WebServices.Data;
using Newtonsoft.Json;
using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ExMixedFolders.Logging;

namespace ExMixedFolders
{
    public partial class MixJob
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SynchronizeSubfolders2()
        {
            bool isActiveDirectoryConnection = Direction == 3;
            bool needsSync = (!p7gShfrevp || Is1PublicFolder || Is2PublicFolder) && SyncSubfolders && !isActiveDirectoryConnection;
            if (!needsSync)
            {
                p7gShfrevp = true;
                return;
            }

            if (!IsConnected(IADSbVqyFp))
                Connect(IADSbVqyFp, null);
            if (!IsConnected(C6YS4uWecS))
                Connect(C6YS4uWecS, null);
            if (!IsConnected(C6YS4uWecS) || !IsConnected(IADSbVqyFp))
                return;

            try
            {
                MixSubfolders((ExchangeService)PrepareService(GetService(C6YS4uWecS)), (ExchangeService)PrepareService(GetService(IADSbVqyFp)), kAcSE64vPC, A4ISWVvBi5, true, Direction == 1);
                p7gShfrevp = true;
            }
            catch (AggregateException ex)
            {
                foreach (Exception innerException in ex.InnerExceptions)
                {
                    Log((string)Concat(GetString(31058), GetMessage(innerException)), Logger.loglevel.info);
                }
                p7gShfrevp = false;
            }
            catch (Exception ex)
            {
                Log((string)Concat(GetString(31058), GetMessage(ex)), Logger.loglevel.info);
                p7gShfrevp = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int SynchronizeItems(bool doSync1)
        {
            if (JobType != 0)
                return 0;

            if (doSync1)
                Changes1 = 0;
            else
                Changes2 = 0;

            try
            {
                string message = (string)(doSync1 ? GetString(12072) : GetString(12080));
                Log(message, Logger.loglevel.debug3);
                if (IADSbVqyFp == null || C6YS4uWecS == null)
                {
                    Log((string)GetString(31114), Logger.loglevel.error);
                }
                else
                {
                    if (!IsConnected(IADSbVqyFp))
                        Connect(IADSbVqyFp, null);
                    if (!IsConnected(C6YS4uWecS))
                        Connect(C6YS4uWecS, null);
                    if (IsConnected(C6YS4uWecS) && IsConnected(IADSbVqyFp))
                    {
                        ExtendedPropertyDefinition myprop1 = Myprop1;
                        ExtendedPropertyDefinition myprop2 = Myprop2;
                        int tickCount = GetTickCount();
                        bool flag = Direction == 3;
                        if (((Direction == 0 || Direction == 2) || flag) && doSync1)
                        {
                            string description = (string)Format(GetString(31162), FolderPath1, FolderPath2, GetManagedThreadId(GetCurrentThread()).ToString());
                            Log((string)FormatWithArgs(GetString(31216), new object[] { description, Category, (object)IsSubfolder, getSubscriptionInfo1()
                            }), Logger.loglevel.debug);
                            Changes1 = GetChangeCount(SyncFolderItems((ExchangeService)GetService(IADSbVqyFp), (ExchangeService)GetService(C6YS4uWecS), A4ISWVvBi5, kAcSE64vPC, stAtVOgirs, NMrtvLguxL, myprop2, ref WRWStj5oRP, ref dH1SRIDtUB, ref EyVSH3Mo5i, ref sBaSZKwyjC, description, flag, true));
                        }
                        ExMixedFoldersService.IncreaseAllowed = true;
                        if ((Direction == 1 || Direction == 2 || flag) && !doSync1)
                        {
                            string description2 = (string)Format(GetString(31312), FolderPath1, FolderPath2, GetManagedThreadId(GetCurrentThread()).ToString());
                            Log((string)FormatWithArgs(GetString(31366), new object[] { description2, Category, (object)IsSubfolder, getSubscriptionInfo1()
                            }), Logger.loglevel.debug);
                            Changes2 = GetChangeCount(SyncFolderItems((ExchangeService)GetService(C6YS4uWecS), (ExchangeService)GetService(IADSbVqyFp), kAcSE64vPC, A4ISWVvBi5, NMrtvLguxL, stAtVOgirs, myprop1, ref dH1SRIDtUB, ref WRWStj5oRP, ref pkSSYXxLau, ref lQOSfZFE8F, description2, flag, false));
                        }
                        ExMixedFoldersService.IncreaseAllowed = true;
                        tickCount = GetTickCount() - tickCount;
                        if (GciSr3vqtH + IW8S3iaXIb > 0 && tickCount > 0)
                        {
                            double num3 = (double)((GciSr3vqtH + IW8S3iaXIb) * 60) / ((double)tickCount / 1000.0);
                            Log((string)Concat(GetString(31460), num3), Logger.loglevel.debug3);
                            ReportRate(GetOwner(), WylSltCPP7, Concat(GetString(31460), (object)((double)((GciSr3vqtH + IW8S3iaXIb) * 60) / ((double)tickCount / 1000.0))), false, this);
                        }
                    }
                    else
                    {
                        Log((string)GetString(31498), Logger.loglevel.error);
                    }
                }
            }
            catch (ServiceRequestException ex)
            {
                if (ContainsText(GetMessage(ex), GetString(31528)))
                {
                    Log((string)Concat(GetString(31542), ((object)ex).ToString()), Logger.loglevel.error);
                    Disconnect(IADSbVqyFp);
                    Disconnect(C6YS4uWecS);
                    return 0;
                }
                Log((string)Concat(GetString(31588), ((object)ex).ToString()), Logger.loglevel.error);
            }
            catch (Exception ex2)
            {
                Log((string)Format(GetString(31634), FolderPath1, FolderPath2, ex2.ToString()), Logger.loglevel.error);
            }
            return GciSr3vqtH + IW8S3iaXIb;
        }
    }
}
