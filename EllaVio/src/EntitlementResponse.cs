/*
 * Serializable record of an entitlement result: user id, app id, validity flag and message.
 */
using System;

namespace EllaVio
{
   [Serializable]
   public class EntitlementResponse
   {
      public string UserId { get; set; }
      public string AppId { get; set; }
      public bool IsValid { get; set; }
      public string Message { get; set; }
   }
}
