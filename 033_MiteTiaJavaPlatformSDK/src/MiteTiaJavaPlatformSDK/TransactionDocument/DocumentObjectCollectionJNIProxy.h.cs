using System;
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
	internal sealed class DocumentObjectProxy
	{
		private DocumentObjectProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, DocumentObjectCollection collection)
		{
			_jclass* @class = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/DocumentObject");
			_jobjectArray* ptr = JNIEnvFunctions.NewObjectArray(env, collection.Count, @class, (_jobject*)null);
			int num = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* ptr2 = DocumentObjectProxy.NewObject(env, collection[num]);
					JNIEnvFunctions.SetObjectArrayElement(env, ptr, num, ptr2);
					JNIEnvFunctions.DeleteLocalRef(env, ptr2);
					num++;
				}
				while (num < collection.Count);
			}
			return ptr;
		}

		public unsafe static _jobject* NewObject(JNIEnv_* env, DocumentObject documentObject)
		{
			_jobject* result = null;
			Type type = ((object)documentObject).GetType();
			if (type == typeof(DocumentAlert))
			{
				result = DocumentAlertProxy.NewObject(env, (DocumentAlert)(object)documentObject);
			}
			else if (type == typeof(DocumentImage))
			{
				result = DocumentImageProxy.NewObject(env, (DocumentImage)(object)documentObject);
			}
			else if (type == typeof(DocumentField))
			{
				result = DocumentFieldProxy.NewObject(env, (DocumentField)(object)documentObject);
			}
			else if (type == typeof(DocumentRegion))
			{
				result = DocumentRegionProxy.NewObject(env, (DocumentRegion)(object)documentObject);
			}
			return result;
		}
	}
}
