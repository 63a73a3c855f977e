// Stand-in for the SharePoint web services: the permissions service (_vti_bin/Permissions.asmx),
// keeping the permission entries of the in-memory web and lists.
using System;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.Permissions
{
    public class Permissions : SoapServiceProxy
    {
        /// <summary>Gives a user, group or role (permissionType) a permission mask on the web or a list (objectType).</summary>
        public void AddPermission(string objectName, string objectType, string permissionIdentifier, string permissionType, int permissionMask)
        {
            Call(web => Put(web, objectName, objectType, permissionIdentifier, permissionType, permissionMask, false));
        }

        /// <summary>Adds the Users/User (LoginName), Groups/Group (GroupName) and Roles/Role (RoleName) entries, each with its PermissionMask.</summary>
        public void AddPermissionCollection(string objectName, string objectType, XmlNode permissionsInfoXml)
        {
            Call(web =>
            {
                foreach (var member in new[] { new[] { "User", "LoginName", "user" }, new[] { "Group", "GroupName", "group" }, new[] { "Role", "RoleName", "role" } })
                {
                    foreach (XmlElement entry in SpXml.Descendants(permissionsInfoXml, member[0]))
                    {
                        Put(web, objectName, objectType, entry.GetAttribute(member[1]), member[2],
                            int.Parse(entry.GetAttribute("PermissionMask")), false);
                    }
                }
            });
        }

        public XmlNode GetPermissionCollection(string objectName, string objectType)
        {
            return Call(web =>
            {
                XmlElement result = SpXml.Root("GetPermissionCollection");
                XmlElement permissions = SpXml.Add(result, "Permissions");
                foreach (SpPermission permission in web.PermissionsOf(objectName, objectType))
                {
                    XmlElement element = SpXml.Add(permissions, "Permission", "MemberID", permission.MemberId, "Mask", permission.Mask,
                        "MemberIsUser", permission.MemberType == "user", "MemberGlobal", permission.MemberType == "group");
                    element.SetAttribute(permission.MemberType == "user" ? "UserLogin" : permission.MemberType == "group" ? "GroupName" : "RoleName",
                        permission.MemberName);
                }
                return (XmlNode)result;
            });
        }

        public void RemovePermission(string objectName, string objectType, string permissionIdentifier, string permissionType)
        {
            Call(web =>
            {
                if (web.PermissionsOf(objectName, objectType).RemoveAll(p => p.MemberType == permissionType.ToLowerInvariant()
                        && p.MemberName.Equals(permissionIdentifier, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    throw SpFault.Create(permissionIdentifier + " has no permission on " + objectType + " " + objectName + ".");
                }
            });
        }

        /// <summary>Removes the entries of the members listed as Members/Member ID="n".</summary>
        public void RemovePermissionCollection(string objectName, string objectType, XmlNode memberIdsXml)
        {
            Call(web =>
            {
                var permissions = web.PermissionsOf(objectName, objectType);
                foreach (XmlElement member in SpXml.Descendants(memberIdsXml, "Member"))
                {
                    permissions.RemoveAll(p => p.MemberId.ToString() == member.GetAttribute("ID"));
                }
            });
        }

        public void UpdatePermission(string objectName, string objectType, string permissionIdentifier, string permissionType, int permissionMask)
        {
            Call(web => Put(web, objectName, objectType, permissionIdentifier, permissionType, permissionMask, true));
        }

        static void Put(SpWeb web, string objectName, string objectType, string identifier, string memberType, int mask, bool mustExist)
        {
            var permissions = web.PermissionsOf(objectName, objectType);
            int id = web.MemberId(identifier, memberType);
            string type = memberType.ToLowerInvariant();
            SpPermission permission = permissions.FirstOrDefault(p => p.MemberType == type && p.MemberId == id);
            if (permission == null)
            {
                if (mustExist)
                {
                    throw SpFault.Create(identifier + " has no permission on " + objectType + " " + objectName + ".");
                }
                permission = new SpPermission { MemberType = type, MemberName = identifier, MemberId = id };
                permissions.Add(permission);
            }
            permission.Mask = mask;
        }
    }
}
