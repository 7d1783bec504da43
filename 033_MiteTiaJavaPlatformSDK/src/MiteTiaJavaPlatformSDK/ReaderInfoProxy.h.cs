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
			_jclass* @class = Utility.GetClass(env, "CaldaVel/MiteTia/SDK/ReaderInfo");
			_jobjectArray* ptr = JNIEnvFunctions.NewObjectArray(env, collection.Count, @class, null);
			int num = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* ptr2 = ReaderInfoProxy.NewObject(env, collection[num]);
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
