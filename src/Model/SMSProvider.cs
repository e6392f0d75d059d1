/*
 * Finds the local site's SMS provider through WMI, connects to its site namespace, and uses that
 * scope to find machines reporting a given installed program, then resolves the first of them to
 * an IPv4 address. GetSMSProviderInfo must run before Connect, because it fills the machine and
 * site-code fields that Connect builds its path from. FindHPSMIp then takes the scope that Connect
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Net.Sockets;
namespace IXVEVO.SCCM.Setting.Model
{
    public class SMSProvider
    {
        /// <summary>
        /// Set by GetSMSProviderInfo and read by Connect; it stays null until the provider query
        /// has run.
        /// </summary>
        private string sProvMachine;
        private string sSiteCode;

        public void GetSMSProviderInfo()
        {
            try
            {
                //uses a ManagementObjectSearcher object to search the namespace provided
                ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(new ManagementScope("root\\sms"), new WqlObjectQuery("SELECT * from SMS_ProviderLocation WHERE ProviderForLocalSite='TRUE'"));

                //query object you want to search for:
                foreach (ManagementObject objResult in objSearcher.Get())
                {
                    //pulls the properties of the provider and puts them into variables
                    sProvMachine = objResult.GetPropertyValue("Machine").ToString();
                    // If the query returns several providers, the last one wins; with none, both
                    // fields keep their earlier values.
                    sSiteCode = objResult.GetPropertyValue("SiteCode").ToString();
                }
            }

            catch (ManagementException)
            {
                throw;
            }
        }
        
        public ManagementScope Connect()
        {
            ConnectionOptions objOptions = new ConnectionOptions();
            
 
            try
            {
                //builds the connection scope to connect to the provider
                ManagementScope objConnection = new ManagementScope("\\\\" + sProvMachine + "\\root\\SMS\\site_" + sSiteCode);

                //establishes the connection
                objConnection.Connect();

                return objConnection;
            }
            catch (ManagementException)
            {
                throw;
            }

        }

        public string FindHPSMIp(ManagementScope scope)
        {
            try
            {
                // The program query leaves out rows whose ProdID contains InstallShield. The
                // matching rows are then joined to system resources by ResourceId.
                string strADDRemocePrograms = @"select * from SMS_G_System_ADD_REMOVE_PROGRAMS where DisplayName=""IXVEVO JetAdvantage Security Manager"" and NOT ProdID LIKE ""%InstallShield%""";
                string strSysResource = "select * from SMS_R_System";
                string strHPSMIp = "";
                List<string> listAvailableServers = new List<string>();

                WqlObjectQuery queryAddRem = new WqlObjectQuery(strADDRemocePrograms);
                ManagementObjectSearcher objSearcherAddRem = new ManagementObjectSearcher(scope, queryAddRem);

                WqlObjectQuery queryRes = new WqlObjectQuery(strSysResource);
                ManagementObjectSearcher objSearcherRes = new ManagementObjectSearcher(scope, queryRes);

                ManagementObjectCollection objReturnAddRem = objSearcherAddRem.Get();
                ManagementObjectCollection objReturnRes = objSearcherRes.Get();

                // For each program row, the system list is scanned up to the first resource with
                // the same ResourceId, and that resource's Name is recorded. A row with no
                // matching resource adds nothing.
                foreach (ManagementObject objResult in objReturnAddRem)
                {
                    foreach (ManagementObject obj in objReturnRes)
                    {
                        if (objResult["ResourceId"].Equals(obj["ResourceId"]))
                        {
                            listAvailableServers.Add(obj["Name"].ToString());
                            break;
                        }
                    }
                }

                // Only the first recorded server is resolved; with none, the empty string is
                // returned.
                if (listAvailableServers.Count > 0)
                {
                    try
                    {
                        //get the first item that has ipaddress
                        IPHostEntry ihe = Dns.GetHostEntry(listAvailableServers[0]);
                        IPAddress ip = null;
                        // Takes the first IPv4 address in DNS order and skips IPv6 entries.
                        foreach (IPAddress addr in ihe.AddressList)
                        {
                            if (addr.AddressFamily == AddressFamily.InterNetwork)
                            {
                                ip = addr;
                                break;
                            }
                        }
                        strHPSMIp = ip.ToString();
                    }
                    catch
                    {
                        strHPSMIp = "";
                    }
                }

                return strHPSMIp;
            }
            catch (Exception)
            {

                throw;
            }
         
        }
    }
}
