/*
 * Protects a string with Windows DPAPI for the current user: UTF-16 bytes, no extra entropy,
 * Base64 output, so only the same Windows user can decrypt it. On failure it logs and returns
 * null.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VQCallbackHandler
{
    class EncryptClass
    {
        public static string Encrypt(string data)
        {
            try
            {
                byte[] toEncryptedArray = Encoding.Unicode.GetBytes(data);
                byte[] protectedData = ProtectedData.Protect(toEncryptedArray, null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(protectedData);
            }
            catch(Exception ex)
            {
                Debug.DebugMessage(2, "Error in EncryptThePassword in EncryptClass:VQCallBackHandler " + ex.Message);
                return null;
            }
        }
    }
}
