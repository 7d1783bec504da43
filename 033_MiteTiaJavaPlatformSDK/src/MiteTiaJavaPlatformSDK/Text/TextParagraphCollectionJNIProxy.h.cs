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
			_jclass* @class = CaldaVel.MiteTia.SDK.Utility.GetClass(env, "CaldaVel/MiteTia/SDK/Text/TextParagraph");
			_jobjectArray* ptr = JNIEnvFunctions.NewObjectArray(env, collection.Count, @class, (_jobject*)null);
			int num = 0;
			if (0 < collection.Count)
			{
				do
				{
					_jobject* ptr2 = TextParagraphProxy.NewObject(env, collection[num]);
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
