namespace OneFix.SolneVoUtils
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Fault the mail service returns when the call fails on its side.
	/// </summary>
	[DataContract(Name = "solnevo.Utils.cfcCFCInvocationException", Namespace = "http://solnevo")]
	public class solnevoUtilscfcCFCInvocationException
	{
		[DataMember]
		public string message { get; set; }
	}
}
