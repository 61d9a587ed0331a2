/*
 * Entry point the host calls through late-bound COM to create the ODBC supplier for a given
 * client.
 */
using SupplierOdbc;
using DXP;
using System.Runtime.InteropServices;

namespace SDKSupplier
{
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class SupplierEntry
    {
        public object CreateSupplier(IClient client)
        {
            return new OdbcSupplier(OdbcSupplier.SupplierName, client);
        }
    }
}
