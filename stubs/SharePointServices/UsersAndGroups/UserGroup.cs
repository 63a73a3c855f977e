// Stand-in for the SharePoint web services: the users and groups service (_vti_bin/UserGroup.asmx),
// keeping the in-memory site collection's users and cross-site groups and the web's roles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SharePointServices.Server;

namespace SharePointServices.UsersAndGroups
{
    public class UserGroup : SoapServiceProxy
    {
        // ------------------------------------------------------------------ groups

        public void AddGroup(string groupName, string ownerIdentifier, string ownerType, string defaultUserLoginName, string description)
        {
            Call(web =>
            {
                if (string.IsNullOrEmpty(groupName) || web.FindGroup(groupName) != null)
                {
                    throw SpFault.Create("The group name is empty or already in use: " + groupName);
                }
                SpGroup group = new SpGroup
                {
                    Id = web.NextId(),
                    Name = groupName,
                    Description = description ?? "",
                    OwnerIdentifier = ownerIdentifier,
                    OwnerType = ownerType
                };
                if (!string.IsNullOrEmpty(defaultUserLoginName))
                {
                    group.Members.Add(web.EnsureUser(defaultUserLoginName, null, null, null).LoginName);
                }
                web.Site.Groups.Add(group);
            });
        }

        public void UpdateGroupInfo(string oldGroupName, string groupName, string ownerIdentifier, string ownerType, string description)
        {
            Call(web =>
            {
                SpGroup group = web.GetGroup(oldGroupName);
                if (!oldGroupName.Equals(groupName, StringComparison.OrdinalIgnoreCase) && web.FindGroup(groupName) != null)
                {
                    throw SpFault.Create("The group name is already in use: " + groupName);
                }
                foreach (SpWeb each in web.Site.WebAndDescendants)
                {
                    foreach (SpRole role in each.Roles)
                    {
                        role.Groups = role.Groups.Select(g => g.Equals(oldGroupName, StringComparison.OrdinalIgnoreCase) ? groupName : g).ToList();
                    }
                }
                group.Name = groupName;
                group.OwnerIdentifier = ownerIdentifier;
                group.OwnerType = ownerType;
                group.Description = description ?? "";
            });
        }

        public void RemoveGroup(string groupName)
        {
            Call(web =>
            {
                web.Site.Groups.Remove(web.GetGroup(groupName));
                foreach (SpWeb each in web.Site.WebAndDescendants)
                {
                    foreach (SpRole role in each.Roles)
                    {
                        role.Groups.RemoveAll(g => g.Equals(groupName, StringComparison.OrdinalIgnoreCase));
                    }
                }
            });
        }

        public XmlNode GetGroupInfo(string groupName)
        {
            return Call(web => Groups("GetGroupInfo", new[] { web.GetGroup(groupName) }));
        }

        /// <summary>The groups named as Groups/Group GroupName="...".</summary>
        public XmlNode GetGroupCollection(XmlNode groupNamesXml)
        {
            return Call(web => Groups("GetGroupCollection",
                SpXml.Descendants(groupNamesXml, "Group").Select(g => web.GetGroup(g.GetAttribute("GroupName")))));
        }

        public XmlNode GetGroupCollectionFromSite()
        {
            return Call(web => Groups("GetGroupCollectionFromSite", web.Site.Groups));
        }

        /// <summary>Groups holding a role on this web.</summary>
        public XmlNode GetGroupCollectionFromWeb()
        {
            return Call(web => Groups("GetGroupCollectionFromWeb",
                web.Site.Groups.Where(g => web.Roles.Any(r => r.Groups.Contains(g.Name, StringComparer.OrdinalIgnoreCase)))));
        }

        public XmlNode GetGroupCollectionFromRole(string roleName)
        {
            return Call(web => Groups("GetGroupCollectionFromRole",
                web.GetRole(roleName).Groups.Select(web.FindGroup).Where(g => g != null)));
        }

        public XmlNode GetGroupCollectionFromUser(string userLoginName)
        {
            return Call(web =>
            {
                SpUser user = web.GetUser(userLoginName);
                return Groups("GetGroupCollectionFromUser",
                    web.Site.Groups.Where(g => g.Members.Contains(user.LoginName, StringComparer.OrdinalIgnoreCase)));
            });
        }

        // ------------------------------------------------------------------ roles

        public void AddRole(string roleName, string description, int permissionMask)
        {
            Call(web =>
            {
                if (string.IsNullOrEmpty(roleName) || web.FindRole(roleName) != null)
                {
                    throw SpFault.Create("The role name is empty or already in use: " + roleName);
                }
                web.Roles.Add(new SpRole(web.NextId(), roleName, description, permissionMask));
            });
        }

        public void UpdateRoleInfo(string oldRoleName, string roleName, string description, int permissionMask)
        {
            Call(web =>
            {
                SpRole role = web.GetRole(oldRoleName);
                if (!oldRoleName.Equals(roleName, StringComparison.OrdinalIgnoreCase) && web.FindRole(roleName) != null)
                {
                    throw SpFault.Create("The role name is already in use: " + roleName);
                }
                role.Name = roleName;
                role.Description = description ?? "";
                role.PermissionMask = permissionMask;
            });
        }

        public void RemoveRole(string roleName)
        {
            Call(web => web.Roles.Remove(web.GetRole(roleName)));
        }

        public void AddGroupToRole(string roleName, string groupName)
        {
            Call(web =>
            {
                SpRole role = web.GetRole(roleName);
                SpGroup group = web.GetGroup(groupName);
                if (!role.Groups.Contains(group.Name, StringComparer.OrdinalIgnoreCase))
                {
                    role.Groups.Add(group.Name);
                }
            });
        }

        public void RemoveGroupFromRole(string roleName, string groupName)
        {
            Call(web =>
            {
                if (web.GetRole(roleName).Groups.RemoveAll(g => g.Equals(groupName, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    throw SpFault.Create("The group " + groupName + " is not in role " + roleName + ".");
                }
            });
        }

        public XmlNode GetRoleInfo(string roleName)
        {
            return Call(web => Roles("GetRoleInfo", new[] { web.GetRole(roleName) }));
        }

        /// <summary>The roles named as Roles/Role RoleName="...".</summary>
        public XmlNode GetRoleCollection(XmlNode roleNamesXml)
        {
            return Call(web => Roles("GetRoleCollection",
                SpXml.Descendants(roleNamesXml, "Role").Select(r => web.GetRole(r.GetAttribute("RoleName")))));
        }

        public XmlNode GetRoleCollectionFromWeb()
        {
            return Call(web => Roles("GetRoleCollectionFromWeb", web.Roles));
        }

        public XmlNode GetRoleCollectionFromGroup(string groupName)
        {
            return Call(web =>
            {
                SpGroup group = web.GetGroup(groupName);
                return Roles("GetRoleCollectionFromGroup", web.Roles.Where(r => r.Groups.Contains(group.Name, StringComparer.OrdinalIgnoreCase)));
            });
        }

        /// <summary>Roles the user holds on this web, directly or through a group.</summary>
        public XmlNode GetRoleCollectionFromUser(string userLoginName)
        {
            return Call(web =>
            {
                SpUser user = web.GetUser(userLoginName);
                List<string> groups = web.Site.Groups.Where(g => g.Members.Contains(user.LoginName, StringComparer.OrdinalIgnoreCase))
                    .Select(g => g.Name).ToList();
                return Roles("GetRoleCollectionFromUser", web.Roles.Where(r => r.Users.Contains(user.LoginName, StringComparer.OrdinalIgnoreCase)
                                                                                || r.Groups.Intersect(groups, StringComparer.OrdinalIgnoreCase).Any()));
            });
        }

        // ------------------------------------------------------------------ users

        public void AddUserToGroup(string groupName, string userName, string userLoginName, string userEmail, string userNotes)
        {
            Call(web => AddToGroup(web, groupName, web.EnsureUser(userLoginName, userName, userEmail, userNotes)));
        }

        /// <summary>Adds the users given as Users/User LoginName Name Email Notes.</summary>
        public void AddUserCollectionToGroup(string groupName, XmlNode usersInfoXml)
        {
            Call(web =>
            {
                foreach (SpUser user in EnsureUsers(web, usersInfoXml))
                {
                    AddToGroup(web, groupName, user);
                }
            });
        }

        /// <summary>Gives the user the role on this web (and so access to it).</summary>
        public void AddUserToRole(string roleName, string userName, string userLoginName, string userEmail, string userNotes)
        {
            Call(web => AddToRole(web, roleName, web.EnsureUser(userLoginName, userName, userEmail, userNotes)));
        }

        public void AddUserCollectionToRole(string roleName, XmlNode usersInfoXml)
        {
            Call(web =>
            {
                foreach (SpUser user in EnsureUsers(web, usersInfoXml))
                {
                    AddToRole(web, roleName, user);
                }
            });
        }

        public void UpdateUserInfo(string userLoginName, string userName, string userEmail, string userNotes)
        {
            Call(web =>
            {
                SpUser user = web.GetUser(userLoginName);
                user.Name = userName ?? user.Name;
                user.Email = userEmail ?? user.Email;
                user.Notes = userNotes ?? user.Notes;
            });
        }

        public void RemoveUserFromGroup(string groupName, string userLoginName)
        {
            Call(web =>
            {
                if (web.GetGroup(groupName).Members.RemoveAll(m => m.Equals(userLoginName, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    throw SpFault.Create("The user " + userLoginName + " is not in group " + groupName + ".");
                }
            });
        }

        public void RemoveUserCollectionFromGroup(string groupName, XmlNode userLoginNamesXml)
        {
            Call(web =>
            {
                SpGroup group = web.GetGroup(groupName);
                foreach (string login in Logins(userLoginNamesXml))
                {
                    group.Members.RemoveAll(m => m.Equals(login, StringComparison.OrdinalIgnoreCase));
                }
            });
        }

        public void RemoveUserFromRole(string roleName, string userLoginName)
        {
            Call(web =>
            {
                if (web.GetRole(roleName).Users.RemoveAll(m => m.Equals(userLoginName, StringComparison.OrdinalIgnoreCase)) == 0)
                {
                    throw SpFault.Create("The user " + userLoginName + " is not in role " + roleName + ".");
                }
            });
        }

        public void RemoveUserCollectionFromRole(string roleName, XmlNode userLoginNamesXml)
        {
            Call(web =>
            {
                SpRole role = web.GetRole(roleName);
                foreach (string login in Logins(userLoginNamesXml))
                {
                    role.Users.RemoveAll(m => m.Equals(login, StringComparison.OrdinalIgnoreCase));
                }
            });
        }

        public void RemoveUserFromSite(string userLoginName)
        {
            Call(web => web.RemoveUserFromSite(userLoginName));
        }

        public void RemoveUserCollectionFromSite(XmlNode userLoginNamesXml)
        {
            Call(web =>
            {
                foreach (string login in Logins(userLoginNamesXml))
                {
                    web.RemoveUserFromSite(login);
                }
            });
        }

        public void RemoveUserFromWeb(string userLoginName)
        {
            Call(web =>
            {
                web.GetUser(userLoginName);
                web.RemoveUserFromWeb(userLoginName);
            });
        }

        public XmlNode GetUserInfo(string userLoginName)
        {
            return Call(web => Users("GetUserInfo", new[] { web.GetUser(userLoginName) }));
        }

        /// <summary>The users named as Users/User LoginName="...".</summary>
        public XmlNode GetUserCollection(XmlNode userLoginNamesXml)
        {
            return Call(web => Users("GetUserCollection", Logins(userLoginNamesXml).Select(web.GetUser)));
        }

        public XmlNode GetUserCollectionFromSite()
        {
            return Call(web => Users("GetUserCollectionFromSite", web.Site.Users));
        }

        /// <summary>Users given access to this web.</summary>
        public XmlNode GetUserCollectionFromWeb()
        {
            return Call(web => Users("GetUserCollectionFromWeb", web.WebUsers.Select(web.FindUser).Where(u => u != null)));
        }

        /// <summary>Users with access to this web, directly or through a group holding a role on it.</summary>
        public XmlNode GetAllUserCollectionFromWeb()
        {
            return Call(web =>
            {
                IEnumerable<string> logins = web.WebUsers.Concat(web.Roles.SelectMany(r => r.Groups)
                    .Select(web.FindGroup).Where(g => g != null).SelectMany(g => g.Members));
                return Users("GetAllUserCollectionFromWeb", logins.Distinct(StringComparer.OrdinalIgnoreCase).Select(web.FindUser).Where(u => u != null));
            });
        }

        public XmlNode GetUserCollectionFromGroup(string groupName)
        {
            return Call(web => Users("GetUserCollectionFromGroup", web.GetGroup(groupName).Members.Select(web.FindUser).Where(u => u != null)));
        }

        public XmlNode GetUserCollectionFromRole(string roleName)
        {
            return Call(web => Users("GetUserCollectionFromRole", web.GetRole(roleName).Users.Select(web.FindUser).Where(u => u != null)));
        }

        /// <summary>The logins of the users whose e-mail is given as Users/User Email="..."; an unknown e-mail gives no login.</summary>
        public XmlNode GetUserLoginFromEmail(XmlNode emailXml)
        {
            return Call(web =>
            {
                XmlElement result = SpXml.Root("GetUserLoginFromEmail");
                foreach (XmlElement entry in SpXml.Descendants(emailXml, "User"))
                {
                    string email = entry.GetAttribute("Email");
                    SpUser user = web.Site.Users.FirstOrDefault(u => u.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
                    SpXml.Add(result, "User", "Email", email, "Login", user == null ? "" : user.LoginName,
                        "DisplayName", user == null ? "" : user.Name, "SiteUser", user == null ? "0" : "1");
                }
                return (XmlNode)result;
            });
        }

        // ------------------------------------------------------------------ helpers

        static void AddToGroup(SpWeb web, string groupName, SpUser user)
        {
            SpGroup group = web.GetGroup(groupName);
            if (!group.Members.Contains(user.LoginName, StringComparer.OrdinalIgnoreCase))
            {
                group.Members.Add(user.LoginName);
            }
        }

        static void AddToRole(SpWeb web, string roleName, SpUser user)
        {
            SpRole role = web.GetRole(roleName);
            if (!role.Users.Contains(user.LoginName, StringComparer.OrdinalIgnoreCase))
            {
                role.Users.Add(user.LoginName);
            }
            web.AddWebUser(user.LoginName);
        }

        static List<SpUser> EnsureUsers(SpWeb web, XmlNode usersInfoXml)
        {
            return SpXml.Descendants(usersInfoXml, "User").Select(u => web.EnsureUser(u.GetAttribute("LoginName"),
                u.GetAttribute("Name"), u.GetAttribute("Email"), u.GetAttribute("Notes"))).ToList();
        }

        static IEnumerable<string> Logins(XmlNode userLoginNamesXml)
        {
            return SpXml.Descendants(userLoginNamesXml, "User").Select(u => u.GetAttribute("LoginName")).ToList();
        }

        static XmlNode Users(string rootName, IEnumerable<SpUser> users)
        {
            XmlElement root = SpXml.Root(rootName);
            XmlElement list = SpXml.Add(root, "Users");
            foreach (SpUser user in users)
            {
                SpXml.Add(list, "User", "ID", user.Id, "Name", user.Name, "LoginName", user.LoginName, "Email", user.Email,
                    "Notes", user.Notes, "IsSiteAdmin", user.IsSiteAdmin);
            }
            return root;
        }

        static XmlNode Groups(string rootName, IEnumerable<SpGroup> groups)
        {
            XmlElement root = SpXml.Root(rootName);
            XmlElement list = SpXml.Add(root, "Groups");
            foreach (SpGroup group in groups)
            {
                SpXml.Add(list, "Group", "ID", group.Id, "Name", group.Name, "Description", group.Description,
                    "OwnerID", group.OwnerIdentifier, "OwnerIsUser", "user".Equals(group.OwnerType, StringComparison.OrdinalIgnoreCase));
            }
            return root;
        }

        static XmlNode Roles(string rootName, IEnumerable<SpRole> roles)
        {
            XmlElement root = SpXml.Root(rootName);
            XmlElement list = SpXml.Add(root, "Roles");
            foreach (SpRole role in roles)
            {
                SpXml.Add(list, "Role", "ID", role.Id, "Name", role.Name, "Description", role.Description, "PermissionMask", role.PermissionMask);
            }
            return root;
        }
    }
}
