/*
 * Wraps an error message, with or without the exception that caused it, in a serializable
 * ApplicationException for the NMS code.
 */
using System;
using Apache.NMS;

namespace Torvotor.Copernico.Nms
{
	/// <summary>
	/// Represents an NMS Exception
	/// </summary>
	[Serializable]
	public class CopernicoNmsException:
		ApplicationException
	{
		public CopernicoNmsException( String message )
			:
			base( message )
		{
		}

		public CopernicoNmsException( String message, Exception innerException )
			:
			base( message, innerException )
		{
		}
	}
}
