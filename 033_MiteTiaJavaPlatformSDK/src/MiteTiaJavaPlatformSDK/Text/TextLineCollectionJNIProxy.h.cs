using System;
using CaldaVel.MiteTia.Platform.SDK;
using CaldaVel.MiteTia.SDK.Text;

namespace CaldaVel.MiteTia.SDK.Text
{
	internal sealed partial class TextLineProxy
	{
		private TextLineProxy()
		{
		}

		public unsafe static _jobjectArray* NewArray(JNIEnv_* env, TextLineCollection collection)
		{
			_jclass* @class = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/Text/TextLine");
			_jobjectArray* ptr = JNIEnvFunctions.NewObjectArray(env, collection.Count, @class, (_jobject*)null);
			int num = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* ptr2 = TextLineProxy.NewObject(env, collection[num]);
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
