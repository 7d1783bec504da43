/*
 * Converts document objects to Java objects, singly or as an array, by routing each object to the
 * proxy for its concrete type. NewArray builds the array slot by slot through NewObject, which
 * picks the alert, image, field or region proxy.
 */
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
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/TransactionDocument/DocumentObject");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			// An empty collection yields a zero-length array because the loop is skipped.
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = DocumentObjectProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array retains the element, so the local reference is dropped each pass
					// to keep local references from growing with the collection.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}

		public unsafe static _jobject* NewObject(JNIEnv_* env, DocumentObject documentObject)
		{
			_jobject* result = null;
			// A null documentObject throws here; the comparisons below test exact type equality,
			// so an instance of a type derived from one of the four falls through and null is
			// returned.
			Type type = documentObject.GetType();
			if (type == typeof(DocumentAlert))
			{
				result = DocumentAlertProxy.NewObject(env, (DocumentAlert)documentObject);
			}
			else if (type == typeof(DocumentImage))
			{
				result = DocumentImageProxy.NewObject(env, (DocumentImage)documentObject);
			}
			else if (type == typeof(DocumentField))
			{
				result = DocumentFieldProxy.NewObject(env, (DocumentField)documentObject);
			}
			else if (type == typeof(DocumentRegion))
			{
				result = DocumentRegionProxy.NewObject(env, (DocumentRegion)documentObject);
			}
			// Stays null for any type not listed above, and that null is what NewArray stores in
			// the slot.
			return result;
		}
	}
}
