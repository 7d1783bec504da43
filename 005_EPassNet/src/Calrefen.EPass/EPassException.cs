using System;
using Calrefen.EPass.Types;

namespace Calrefen.EPass
{
   /// <summary>
   /// Thrown when a function of the native ePass API does not return <see cref="Result.Success"/>.
   /// </summary>
   [Serializable]
   public class EPassException : Exception
   {
      /// <summary>
      /// Kept so callers can branch on the code instead of parsing the message.
      /// </summary>
      private readonly Result result;

      /// <summary>
      /// Creates an exception for the result code returned by the native API.
      /// </summary>
      /// <param name="result">The result code.</param>
      public EPassException(Result result)
         : base(String.Format("ePass API error {0} ({1})", (int)result, result))
      {
         // The message holds both the numeric code and its name. A code with no enum member prints
         // its number twice.
         this.result = result;
      }

      /// <summary>
      /// The result code returned by the native API.
      /// </summary>
      public Result Result
      {
         get { return this.result; }
      }
   }
}
