// Plain stand-in for the SX.e AppServer, an ERP host program reached through the Progress Open4GL client,
// which can't be had here: the Open4GL Connection and the com.infor.sxproxy types that PanelResponse calls.
// It takes the answer and returns no error text.
using System;
using System.Data;
using Progress.Open4GL.Proxy;
using com.infor.sxproxy.StrongTypesNS;

namespace Progress.Open4GL.Proxy
{
    public class Connection
    {
        public Connection(string url, string userId, string password, string appServerInfo)
        {
        }

        public void ReleaseConnection()
        {
        }
    }
}

namespace com.infor.sxproxy.StrongTypesNS
{
    public class tInfieldvalueDataTable : DataTable
    {
    }
}

namespace com.infor.sxproxy
{
    public class SXTokenGenerateAppObject : IDisposable
    {
        public SXTokenGenerateAppObject(Connection connection)
        {
        }

        public void sxapiTokenGenerate(string intfInf, tInfieldvalueDataTable fields, out string error, out tInfieldvalueDataTable result)
        {
            error = "";
            result = new tInfieldvalueDataTable();
        }

        public void Dispose()
        {
        }
    }
}
