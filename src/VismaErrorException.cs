/*
 * Exception for Visma Global failures that can carry a numeric error code. CreateWithResource
 * fills in a missing message from resources keyed "VISMA_ERROR_" plus the code.
 */
using System;
using System.Runtime.Serialization;

namespace Selletec.ErpLink.VismaGlobal
{
	[Serializable]
	public class VismaErrorException : ApplicationException
	{
      private const string ERROR_RESOURCE_PREFIX = "VISMA_ERROR_";

		private int _errorCode;

		public int ErrorCode { get { return _errorCode; } }

		/// <summary>
		/// The message-only constructor leaves ErrorCode at 0.
		/// </summary>
		public VismaErrorException( string message ) : base( message ) { }
		
		protected VismaErrorException( int errorCode, string message ) 
			:	base( string.Format("Visma global error #{0}, message:{1}", errorCode, message ) )
		{
			_errorCode = errorCode;
		}

		protected VismaErrorException( SerializationInfo info, StreamingContext context ) 
			:	base( info, context )
		{
		}

      public static VismaErrorException CreateWithResource( int errorCode, string message )
      {
	      if ( string.IsNullOrEmpty( message ) )
	      {
		      // Code 42, for example, looks up "VISMA_ERROR_42"; if there is no such resource, the
		      // message stays null.
		      string resourceKey = ERROR_RESOURCE_PREFIX + errorCode;

		      message = Properties.Resources.ResourceManager.GetString( resourceKey, Properties.Resources.Culture );
	      }

         return new VismaErrorException( errorCode, message );
      }
   }
}
