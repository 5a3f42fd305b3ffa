using System;
using System.Collections.Generic;
using System.Linq;
using GARTATRO.Controllers;
using GARTATRO.Enums;
using GARTATRO.Models;

namespace GARTATRO.CF
{
    /// <summary>The credentials mapped to the scanning targets (Scanning/Credentials/CredentialsMappings.aspx).</summary>
    public static class CredentialsMappings
    {
        /// <summary>Fills the mappings by "type_targetid" with the number of credentials they hold.</summary>
        public static void Load(object sender, EventArgs e, ref Tuple<int, Dictionary<string, CredentialMapping>> credentialMappings)
        {
            User.Current().CheckRoleRedirect(Permission.Sysadmin);
            var mappings = CredentialMappingsController.GetCachedCredentialMappings();
            credentialMappings = Tuple.Create(mappings.Values.Sum(m => m.Credentials.Count), mappings);
        }
    }
}
