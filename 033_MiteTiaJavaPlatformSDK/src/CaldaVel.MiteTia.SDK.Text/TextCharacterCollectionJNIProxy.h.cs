/*
 * Turns a managed TextCharacterCollection into a Java object array of the same length, one
 * converted element per slot.
 */
using System;
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK.Text;

namespace CaldaVel.MiteTia.SDK.Text
{
	internal sealed partial class TextCharacterProxy
	{
		private TextCharacterProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, TextCharacterCollection collection)
		{
			// The class is read from the cache that Utility.GlobalInit fills, so GlobalInit must
			// have run on an earlier call.
			_jclass* elementClass = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/Text/TextCharacter");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, (_jobject*)null);
			int index = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = TextCharacterProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array keeps its own reference to the element, so dropping the local one
					// keeps local references from piling up across a large collection.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
