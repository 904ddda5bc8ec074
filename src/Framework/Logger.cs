using log4net;

namespace Selletec.ErpLink
{
	public static class Logger
	{
		public static ILog Get<T>()
		{
			return LogManager.GetLogger( typeof( T ) );
		}
	}
}
