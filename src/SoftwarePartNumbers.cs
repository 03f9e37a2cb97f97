/*
 * Maps each panel model name to its software part number. FirmwareFiles looks up in reverse, so
 * one firmware file can serve every model that shares a number.
 */
using System;
using System.Collections.Generic;

namespace ValvaVan
{
  public  class SoftwarePartNumbers
    {
        public static Dictionary<String, String> ModelsToSoftwarePartNumbers = new Dictionary<string, string>();
        /// <summary>
        /// Runs once before first use; Add throws on a repeated key, so each model may be listed
        /// only once.
        /// </summary>
        static SoftwarePartNumbers()
        {
            ModelsToSoftwarePartNumbers.Add("PFC6030", "5670049");
            ModelsToSoftwarePartNumbers.Add("PFC6075", "5670049");
            ModelsToSoftwarePartNumbers.Add("PFC6075R", "5670049");
            ModelsToSoftwarePartNumbers.Add("PFC6127", "5670049");
            ModelsToSoftwarePartNumbers.Add("PFC6127R", "5670049"); 
            ModelsToSoftwarePartNumbers.Add("PFC6500", "5670060"); 
            ModelsToSoftwarePartNumbers.Add("PFC6500R", "5670060");

        }
    }
}
