/*
 * Internal WCF contract whose one request-reply operation, Save, takes a compressed flag and
 * returns a Stream.
 */
using System.IO;
using System.ServiceModel;

namespace CaldaVel.MiteTia.SDK.TransactionDocument {
	[ServiceContract(Namespace = "http://schemas.vendor.example/2011/03/MiteTia/SDK", Name = "IDocumentSampleBuilder")]
	internal interface IDocumentSampleBuilder {

		[OperationContract]
		Stream Save(bool compressed);
	}
}
