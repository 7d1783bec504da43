/*
 * WCF contract that delivers MiteTiaSessionEventArgs through one one-way operation, so the caller
 * does not wait for a reply.
 */
using System.ServiceModel;

using CaldaVel.MiteTia.SDK.Events;

namespace CaldaVel.MiteTia.SDK.Events {
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IMiteTiaSessionEvents")]
	public interface IMiteTiaSessionEvents {

		[OperationContract(IsOneWay = true)]
		void OnSessionEvent(MiteTiaSessionEventArgs e);
	}
}
