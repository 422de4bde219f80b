// 人脉服务器的替身（stand-in）：真正的 Solredex 人脉服务器无法获得，
// 这里用程序目录下的 ContactsServer.xml 保存用户、分组与好友关系，每次调用读取，每次修改写回。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Solredex.CC.MainModel;
using Solredex.CC.MainModel.Search;

namespace Solredex.CC.ContactsManagerControl.ContactsServer
{
    /// <summary>
    /// 人脉服务（替身）
    /// </summary>
    public class SearchUserService
    {
        private static readonly string m_dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ContactsServer.xml");

        #region 分组

        /// <summary>
        /// 新增分组，返回新分组ID
        /// </summary>
        public int? AddUserGroup(int userID, string groupName)
        {
            XDocument doc = XDocument.Load(m_dataPath);
            int groupID = doc.Root.Elements("Group").Select(m => (int)m.Attribute("GroupID")).DefaultIfEmpty(0).Max() + 1;
            doc.Root.Add(new XElement("Group",
                new XAttribute("GroupID", groupID), new XAttribute("UserID", userID), new XAttribute("GroupName", groupName)));
            doc.Save(m_dataPath);
            return groupID;
        }

        public bool ChangeUserGroupName(int groupID, string groupName)
        {
            return Change("Group", m => (int)m.Attribute("GroupID") == groupID, m => m.SetAttributeValue("GroupName", groupName));
        }

        public bool DeleteUserGroup(int groupID)
        {
            return Change("Group", m => (int)m.Attribute("GroupID") == groupID, m => m.Remove());
        }

        /// <summary>
        /// 用户自己的分组
        /// </summary>
        public List<CarteGroup> GetUserGroupList(int userID)
        {
            return XDocument.Load(m_dataPath).Root.Elements("Group")
                .Where(m => (int)m.Attribute("UserID") == userID)
                .Select(m => new CarteGroup { GroupID = (int)m.Attribute("GroupID"), GroupName = (string)m.Attribute("GroupName") })
                .ToList();
        }

        #endregion

        #region 好友

        /// <summary>
        /// 移动好友到其他分组，groupID 为 null 时移到默认分组
        /// </summary>
        public bool MoveUserToOtherGroup(int userID, int friendID, int? groupID)
        {
            return Change("Friend", IsFriendship(userID, friendID), m => m.SetAttributeValue("GroupID", groupID));
        }

        /// <summary>
        /// 添加好友到默认分组，成功返回 1
        /// </summary>
        public int AddFriendCard(int userID, int friendID)
        {
            if (SearchUserByID(friendID) == null)
                return 0;
            if (!MoveUserToOtherGroup(userID, friendID, null))
            {
                XDocument doc = XDocument.Load(m_dataPath);
                doc.Root.Add(new XElement("Friend", new XAttribute("UserID", userID), new XAttribute("FriendID", friendID)));
                doc.Save(m_dataPath);
            }
            return 1;
        }

        /// <summary>
        /// 删除好友，成功返回 1
        /// </summary>
        public int DeleteFriendCard(int userID, int friendID)
        {
            return Change("Friend", IsFriendship(userID, friendID), m => m.Remove()) ? 1 : 0;
        }

        /// <summary>
        /// 用户的好友，各带所在分组
        /// </summary>
        public List<SearchUserInfo> GetFriendCardList(int userID)
        {
            XDocument doc = XDocument.Load(m_dataPath);
            return doc.Root.Elements("Friend")
                .Where(m => (int)m.Attribute("UserID") == userID)
                .Select(m => ToUserInfo(FindUser(doc, (int)m.Attribute("FriendID")), (int?)m.Attribute("GroupID")))
                .ToList();
        }

        private static Func<XElement, bool> IsFriendship(int userID, int friendID)
        {
            return m => (int)m.Attribute("UserID") == userID && (int)m.Attribute("FriendID") == friendID;
        }

        #endregion

        #region 用户

        /// <summary>
        /// 按ID查找用户，不存在时返回 null
        /// </summary>
        public SearchUserInfo SearchUserByID(int id)
        {
            XElement user = FindUser(XDocument.Load(m_dataPath), id);
            return user == null ? null : ToUserInfo(user, null);
        }

        private static XElement FindUser(XDocument doc, int id)
        {
            return doc.Root.Elements("User").FirstOrDefault(m => (int)m.Attribute("ID") == id);
        }

        private static SearchUserInfo ToUserInfo(XElement user, int? groupID)
        {
            return new SearchUserInfo
            {
                ID = (int)user.Attribute("ID"),
                GroupID = groupID,
                USER_IDENTITY = (string)user.Attribute("USER_IDENTITY"),
                REAL_NAME = (string)user.Attribute("REAL_NAME"),
                SEX = (bool)user.Attribute("SEX"),
                Login_state = (int)user.Attribute("Login_state"),
                Ip = (string)user.Attribute("Ip"),
                Port = (int?)user.Attribute("Port") ?? 0
            };
        }

        #endregion

        /// <summary>
        /// 修改第一个符合条件的元素并保存，找不到时返回 false
        /// </summary>
        private static bool Change(string elementName, Func<XElement, bool> match, Action<XElement> change)
        {
            XDocument doc = XDocument.Load(m_dataPath);
            XElement element = doc.Root.Elements(elementName).FirstOrDefault(match);
            if (element == null)
                return false;
            change(element);
            doc.Save(m_dataPath);
            return true;
        }
    }
}
