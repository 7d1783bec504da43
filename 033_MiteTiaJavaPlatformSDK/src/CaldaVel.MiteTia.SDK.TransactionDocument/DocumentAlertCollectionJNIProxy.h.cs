/*
 * Converts a DocumentAlertCollection into a Java object array, building each slot with
 * DocumentAlertProxy.NewObject in collection order.
 */
using System;
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
	internal sealed partial class DocumentAlertProxy
	{
		private DocumentAlertProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, DocumentAlertCollection collection)
		{
			// The class pointer comes from the cache that Utility.GlobalInit fills; it is not
			// looked up again here.
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/DocumentAlert");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			// With zero alerts the loop is skipped and an empty Java array is returned.
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = DocumentAlertProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array holds its own reference, so freeing the local one each pass keeps
					// the local reference count flat for any collection size.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
