using Microsoft.AspNetCore.Mvc;

namespace HeadlessElements.Business.Errors
{
   /// <summary>
   /// Represents a context-specific error reason. This makes it possible to differentiate
   /// between multiple occurrences of the same error.
   /// </summary>
   public class ApiNotFound : NotFoundObjectResult
   {
      public string ErrorCode { get; }

      public ApiNotFound(ErrorCodes errorCode, object? value) : base(value)
      {
         ErrorCode = Jalsavo.RilNetBase.Helpers.ErrorHelpers.ExtractErrorNumber(errorCode.ToString());
         // A string value gets the prefix "<code>: " unless it already starts with the code, so a
         // message that already has the prefix is not prefixed again. Non-string values, including
         // null, are left as they are.
         if (value?.GetType() == typeof(string))
         {
            if (value.ToString()?.StartsWith(ErrorCode) == false)
            {
               Value = $"{ErrorCode}: {value}";
            }
         }
      }

      /// <summary>
      /// The code is used exactly as given, with no number extraction.
      /// </summary>
      public ApiNotFound(string errorCode, object? value) : base(value)
      {
         ErrorCode = errorCode;
         if (value?.GetType() == typeof(string))
         {
            if (value.ToString()?.StartsWith(ErrorCode) == false)
            {
               Value = $"{ErrorCode}: {value}";
            }
         }
      }
   }
}
