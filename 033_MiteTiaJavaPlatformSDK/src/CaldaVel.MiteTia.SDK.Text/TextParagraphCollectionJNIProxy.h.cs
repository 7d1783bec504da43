/*
 * Turns a managed TextParagraphCollection into a Java object array of the same length, one
 * converted element per slot.
 */
using System;
using CaldaVel.MiteTia.Platform.SDK;

namespace CaldaVel.MiteTia.SDK.Text
{
	internal sealed partial class TextParagraphProxy
	{
		private TextParagraphProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, TextParagraphCollection collection)
		{
			// Looked up in the class cache built by Utility.GlobalInit, so GlobalInit must already
			// have run.
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/Text/TextParagraph");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = TextParagraphProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array keeps the element alive, so the local reference is released at
					// once rather than piling up per element.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
