/*
 * Serializable record holding a user id, an app id, a validity flag and a message.
 */
using System;

namespace IFCout_AS
{
    [Serializable] public class EntitlementResponse
    {
        public string UserId { get; set; }
        public string AppId { get; set; }
        public bool IsValid { get; set; }
        public string Message { get; set; }
    }
}
