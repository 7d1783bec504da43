/*
 * Converts a DocumentCollection into a Java object array of equal length, one element per document
 * built by DocumentProxy.NewObject.
 */
using System;
using CaldaVel.MiteTia.Platform.SDK;

namespace CaldaVel.MiteTia.SDK.TransactionDocument
{
	internal sealed partial class DocumentProxy
	{
		private DocumentProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, DocumentCollection collection)
		{
			// Reads the cached class that Utility.GlobalInit stored, so GlobalInit must have run
			// first.
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/Document");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = DocumentProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array keeps the element, so the local reference is freed each pass
					// rather than growing with the collection.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
