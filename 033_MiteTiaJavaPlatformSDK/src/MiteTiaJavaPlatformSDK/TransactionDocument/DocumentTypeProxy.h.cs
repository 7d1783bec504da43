using System;
using CaldaVel.MiteTia.Platform.SDK;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
	internal sealed partial class DocumentTypeProxy
	{
		private DocumentTypeProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, DocumentTypeCollection collection)
		{
			_jclass* @class = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/DocumentType");
			_jobjectArray* ptr = JNIEnvFunctions.NewObjectArray(env, collection.Count, @class, (_jobject*)null);
			int num = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* ptr2 = DocumentTypeProxy.NewObject(env, collection[num]);
					JNIEnvFunctions.SetObjectArrayElement(env, ptr, num, ptr2);
					JNIEnvFunctions.DeleteLocalRef(env, ptr2);
					num++;
				}
				while (num < collection.Count);
			}
			return ptr;
		}
	}
}
