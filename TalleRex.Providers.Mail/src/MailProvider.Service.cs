/*
 * Creates a COM (ActiveX) object by its ProgID through Visual Basic's Interaction.CreateObject and
 * pairs it with a success flag. The constructor is private, so LoadServiceFactory is the only way
 * to get a Service. It does not rethrow creation errors: it logs them and returns a Service whose
 * ComObject is null and Succeed is false. Callers should check Succeed before using ComObject.
 */
using System;

using Microsoft.VisualBasic;

namespace TalleRex.Providers.Mail
{
    internal class Service
    {
        public object ComObject;
        public bool Succeed;
        private Service()
        {
        }

        internal static Service LoadServiceFactory(string serviceProgId)
        {
            Service service = new Service();
            object ComObject;
            try
            {
                // The empty server name makes CreateObject create the object on the local machine.
                ComObject = Interaction.CreateObject(serviceProgId, "");
                if (ComObject != null)
                {
                    service.ComObject = ComObject;
                    service.Succeed = true;
                }
                else
                {
                    service.ComObject = null;
                    service.Succeed = false;
                    Core.Log.WriteInfo(string.Format("Failed to load {0} ActiveX object.", serviceProgId), new object[0]);
                }
            }
            catch (Exception ex)
            {
                service.ComObject = null;
                service.Succeed = false;
                Core.Log.WriteError(string.Format("Couldn't create {0} ActiveX object.", serviceProgId), ex);
            }

            return service;
        }
    }
}
