/*
 * Reads and writes the per-user JSON files under Globals.AppDataFilePath. logins.json holds the
 * saved login together with the co-space id, and ProxyDetails.json holds proxy settings. Saves
 * overwrite the whole file. Reads return null when the file is missing, unreadable or busy. Every
 * method catches and logs its own exceptions.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using VideoConferenceAddin.VCEntites;


namespace VideoConferenceAddin.BusinessLogic
{
    class VCJsonConfig
    {

        public void SaveUserConfig(VCLoginEntites _loginentites)
        {
            try
            {
                // The current co-space id is stamped onto the caller's object before serializing,
                // so the saved file always carries Globals.CoSpaceId. A null argument throws here
                // and is only logged.
                _loginentites.CoSpaceId = Globals.CoSpaceId;
                string jsonStr = JsonConvert.SerializeObject(_loginentites, Formatting.Indented);
                // StreamWriter on a path replaces any existing file.
                using (StreamWriter w = new StreamWriter(Globals.AppDataFilePath + "logins.json"))
                {
                    w.Write(jsonStr);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in SaveUserConfig in VCJsonConfig " + ex.Message);
            }
        }
        public VCLoginEntites GetUserConfig()
        {
            try
            {
                string jsonFile = Globals.AppDataFilePath + "logins.json";
                if (File.Exists(jsonFile))
                {
                    // A busy file is treated like a missing one and null is returned, so callers
                    // cannot tell the two cases apart.
                    if (!FileInUse(jsonFile))
                    {
                         var data = "";
                        using (StreamReader r = new StreamReader(Globals.AppDataFilePath + "logins.json"))
                        {
                            data = r.ReadToEnd();
                        }
                         VCLoginEntites _loginentites = JsonConvert.DeserializeObject<VCLoginEntites>(data);
                        // Only an empty global is filled, so a co-space id that is already set is
                        // never overwritten by the file.
                        if(String.IsNullOrEmpty(Globals.CoSpaceId))
                            Globals.CoSpaceId = _loginentites.CoSpaceId;
                        return _loginentites;
                    }
                    
                    else
                        return null;
                }
                else
                    return null;

            }
            catch(Exception ex)
            {
                Debug.DebugMessage(2,"Error in GetUserConfig in VCJsonConfig " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Reports a file as in use when it cannot be opened for read/write access, either because
        /// the open throws an IOException such as a sharing violation or because the stream is not
        /// writable. Other exceptions propagate to the caller. OpenOrCreate would create a missing
        /// file, but GetUserConfig only calls this after File.Exists.
        /// </summary>
        private static bool FileInUse(string path)
        {
            try
            {
                //Just opening the file as open/create
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate))
                {
                    return !fs.CanWrite;
                }
            }
            catch (IOException)
            {
                    return true;
            }
        }
        /// <summary>
        /// Removes the saved login, so later GetUserConfig calls return null and AutoAuthenticate
        /// cannot sign in again on its own.
        /// </summary>
        public void DeleteUserInfo()
        {
            try
            {
                string jsonFile = Globals.AppDataFilePath + "logins.json";
                if (File.Exists(jsonFile))
                {
                    File.Delete(jsonFile);
                }
            }
            catch(Exception ex )
            {
                Debug.DebugMessage(2, "Error while deleting login.js in DeleteUserInfo():VCJsonConfig - " + ex);
            }
        }
        public void SaveProxy(VCProxyEntites _proxyentites)
        {
            try
            {
                string jsonStr = JsonConvert.SerializeObject(_proxyentites, Formatting.Indented);
                // WriteAllText overwrites the whole file each time it is saved.
                File.WriteAllText(Globals.AppDataFilePath + "ProxyDetails.json", jsonStr);
            }
            catch(Exception ex)
            {
                Debug.DebugMessage(2, "Error in SaveProxy  in VCJsonConfig " + ex.Message);
            }
        }
        public VCProxyEntites RetriveProxyData()
        {
            try
            {
                string jsonFile = Globals.AppDataFilePath + "ProxyDetails.json";
                if (File.Exists(jsonFile))
                {
                    string data = File.ReadAllText(Globals.AppDataFilePath + "ProxyDetails.json");
                    VCProxyEntites _proxyentites = JsonConvert.DeserializeObject<VCProxyEntites>(data);
                    return _proxyentites;
                }
                else
                    return null;
            }
            catch(Exception ex)
            {
                Debug.DebugMessage(2, "Error in RetriveProcxydata in VCJsonConfig " + ex.Message);
                return null;
            }
        }
    }
}
