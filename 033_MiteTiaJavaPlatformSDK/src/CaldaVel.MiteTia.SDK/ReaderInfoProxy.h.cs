/*
 * Converts a ReaderInfoCollection into a Java object array of equal length, filling each slot from
 * ReaderInfoProxy.NewObject in collection order.
 */
using System;
using CaldaVel.MiteTia.Platform.SDK;

namespace CaldaVel.MiteTia.SDK
{
	internal sealed partial class ReaderInfoProxy
	{
		private ReaderInfoProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, ReaderInfoCollection collection)
		{
			// The class comes from the cache built by Utility.GlobalInit, so GlobalInit must have
			// run first.
			_jclass* elementClass = Utility.GetClass(env, "CaldaVel/MiteTia/SDK/ReaderInfo");
			_jobjectArray* array = JNIEnvFunctions.NewObjectArray(env, collection.Count, elementClass, null);
			int index = 0;
			// An empty collection skips the loop and yields a zero-length array.
			if (0 < collection.Count)
			{
				do
				{
					_jobject* element = ReaderInfoProxy.NewObject(env, collection[index]);
					JNIEnvFunctions.SetObjectArrayElement(env, array, index, element);
					// The array holds the element, so each local reference is freed straight away
					// rather than accumulating.
					JNIEnvFunctions.DeleteLocalRef(env, element);
					index++;
				}
				while (index < collection.Count);
			}
			return array;
		}
	}
}
