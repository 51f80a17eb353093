using Microsoft.AspNetCore.Mvc;
using System;

namespace HeadlessElements.Business.Errors;

/// <summary>
/// Represents a context-specific error reason. This makes it possible to differentiate
/// between multiple occurrences of the same error.
/// </summary>
public class ApiBadRequest : BadRequestObjectResult
{
   public string ErrorCode { get; }

   public ApiBadRequest(ErrorCodes errorCode, object? value) : base(value)
   {
      ErrorCode = Jalsavo.RilNetBase.Helpers.ErrorHelpers.ExtractErrorNumber(errorCode.ToString());
      // A string value gets the prefix "<code>: " unless it already starts with the code, so a
      // message that already has the prefix is not prefixed again. Other value types are left as
      // they are.
      if (value?.GetType() == typeof(string))
      {
         if (value.ToString()?.StartsWith(ErrorCode) == false)
         {
            Value = $"{ErrorCode}: {value}";
         }
      }
   }

   /// <summary>
   /// The code is used exactly as given, with no extraction.
   /// </summary>
   public ApiBadRequest(string errorCode, object? value) : base(value)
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
