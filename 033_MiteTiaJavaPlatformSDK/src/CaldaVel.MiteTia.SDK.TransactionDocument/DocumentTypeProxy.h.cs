/*
 * Converts a DocumentTypeCollection into a Java object array of equal length, filling each slot
 * from DocumentTypeProxy.NewObject in order.
 */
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
			// Reads the cached class that Utility.GlobalInit stored, so GlobalInit must already
			// have run.
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/DocumentType");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			// No documents types means the loop is skipped and an empty array comes back.
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = DocumentTypeProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array retains the element, so the local reference is freed at once.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
