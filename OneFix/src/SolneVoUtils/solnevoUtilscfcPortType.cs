namespace OneFix.SolneVoUtils;

using System;
using System.CodeDom.Compiler;
using System.ServiceModel;
using System.Threading.Tasks;

[ServiceContract(Name = "solnevo.Utils.cfcPortType", Namespace = "http://solnevo", ConfigurationName = "SolneVoUtils.solnevoUtilscfcPortType")]
[GeneratedCode("System.ServiceModel", "4.0.0.0")]
public interface solnevoUtilscfcPortType
{
	[OperationContract(Action = "urn:sendMail", ReplyAction = "urn:sendMailResponse")]
	[FaultContract(typeof(solnevoUtilscfcCFCInvocationException), Action = "urn:sendMailsolnevo.Utils.cfcCFCInvocationException", Name = "solnevo.Utils.cfcCFCInvocationException")]
	[return: MessageParameter(Name = "return")]
	double sendMail(string crypted_params);

	[OperationContract(Action = "urn:sendMail", ReplyAction = "urn:sendMailResponse")]
	[return: MessageParameter(Name = "return")]
	Task<double> sendMailAsync(string crypted_params);
}
