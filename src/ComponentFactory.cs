/*
 * Loads the Visma server interop library from the configured API path, logs on through a server
 * component and hands out business components looked up by name. Open must run before
 * GetComponent, because component creation reads the server object that Open sets. A name is
 * resolved case-insensitively against the library's component enum, and the component is then
 * established and bound; each failing step raises an exception.
 */
using Selletec.ErpLink.Common;

namespace Selletec.ErpLink.VismaGlobal
{
    using System;

    /// <summary>
    /// Component factory for Visma
    /// </summary>
    public class ComponentFactory
    {
        /// <summary>
        /// bcBindData reports success as -1 while bcEstablishData reports it as 1, so each result
        /// is checked against its own constant.
        /// </summary>
        private const int BIND_DATA_OK = -1;
        private const int ESTABLISH_DATA_OK = 1;
        private const string NAMESPACE = "RG_SRVLib";
        private readonly VismaConnectionSettings _connection;
        private readonly Library _library;
        private dynamic _server;

        public ComponentFactory(VismaConnectionSettings connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _library = Library.Load("Interop.RG_SRVLib.dll", NAMESPACE, connection.ApiPath, true);
            _connection = connection;
        }

        /// <summary>
        /// Open connection to visma.
        /// </summary>
        public void Open()
        {
            _server = _library.CreateComponent("RG_SRVLib.GlobalServerComponentClass");
            // Any nonzero logon result is treated as failure.
            int result = _server.bcLogon(_connection.DataConnection, _connection.Login, _connection.Password, _connection.BAPI);

            if (result != 0)
            {
                throw GetVismaErrorException(result);
            }
        }

        public IComponentProvider GetComponent(string componentName)
        {
            if (string.IsNullOrEmpty(componentName))
            {
                throw new ArgumentNullException("componentName");
            }

            IComponentProvider component = CreateComponent(componentName);

            // Data is established before it is bound, and either failure aborts with the component
            // name in the message.
            if (component.bcEstablishData() != ESTABLISH_DATA_OK)
            {
                throw new VismaErrorException(string.Format("{0}.bcEstablishData failed.", componentName));
            }

            if (component.bcBindData() != BIND_DATA_OK)
            {
                throw new VismaErrorException(string.Format("{0}.bcBindData failed.", componentName));
            }

            return component;
        }

        private IComponentProvider CreateComponent(string componentName)
        {
            int componentId = GetComponentId(componentName);

            if (_server == null)
            {
                throw new ApplicationException("Server is not initilized");
            }

            // Indexing the server by the enum value yields the component reference, or null when
            // it cannot be created; in that case the server's last error is attached as the inner
            // exception.
            dynamic reference = _server.bcBusinessComponent[componentId];
            if (reference == null)
            {
                throw new ApplicationException(string.Format("Could not create component '{0}'.", componentName), VismaErrorException.CreateWithResource(_server.bcGetLastError(), null));
            }

            return new ComponentProvider(reference);
        }

        private int GetComponentId(string componentName)
        {
            Type components = _library.GetType(NAMESPACE + ".GLOBAL_Components");
            try
            {
                // Matching ignores case, and an unknown name raises ArgumentException, which is
                // rewrapped with the name.
                return (int)Enum.Parse(components, componentName, true);
            }
            catch (ArgumentException ex)
            {
                throw new ApplicationException(string.Format("Could not find component '{0}'", componentName), ex);
            }
        }

        private VismaErrorException GetVismaErrorException(int returnCode)
        {
            int rc = 0;
            int errType = 0;
            string resourceString = null;
            // Only the resource string from the logon error is kept; the exception carries the
            // logon result code instead of rc.
            _server.bcGetLogonError(out rc, out errType, out resourceString);
            return VismaErrorException.CreateWithResource(returnCode, resourceString);
        }
    }
}
