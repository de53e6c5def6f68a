/*
 * Turns a string into Base64 text protected by Windows DPAPI for the current user, and turns such
 * text back into the string. Both methods log errors and return null instead of throwing.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace VideoConferenceAddin.BusinessLogic
{
    class EnDecrypt
    {
        public string Encrypt(string data)
        {
            try
            {
                // Encoding.Unicode is UTF-16 little-endian, so Decrypt must use the same encoding
                // to get the original text back.
                byte[] dataBytes = Encoding.Unicode.GetBytes(data);
                // CurrentUser scope means only the same Windows account can unprotect the result,
                // and no extra entropy is added.
                byte[] encodedBytes = ProtectedData.Protect(dataBytes, null, DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(encodedBytes);
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in EncryptThePassword in EnDecrypt " + ex.Message);
                return null;
            }
        }
        public string Decrypt(string data)
        {
            try
            {
               // Convert back to bytes
               byte[] dataBytesToDecode = Convert.FromBase64String(data);

               // Fails, and so returns null, if the text was protected under another Windows
               // account or was changed.
               byte[] dataBytes = ProtectedData.Unprotect(dataBytesToDecode, null, DataProtectionScope.CurrentUser);
               //return the decoded string
               return Encoding.Unicode.GetString(dataBytes);
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in DecryptThePassword in EnDecrypt " + ex.Message);
                return null;
            }
        }
    }
}
