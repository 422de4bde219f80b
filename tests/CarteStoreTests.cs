/*
 * Builds a UserInfoDAL on a new temp file, stores two cards whose blobs are UserInfoModel objects
 * serialized by P2PHelper, then checks a filtered listing, an update after changing GroupID, and a
 * delete.
 */
using System;
using System.IO;
using Solredex.CC.DigitalHelper;
using Solredex.CC.MainModel;
using Solredex.CC.MainService;
using Xunit;

namespace Solredex.CC.Tests
{
    /// <summary>
    /// 名片库 info.db：LoadCards 的读取，移动联系人的更新，删除联系人
    /// </summary>
    public class CarteStoreTests
    {
        /// <summary>
        /// Each row built here takes its CarteID from the model's ID.
        /// </summary>
        private static CarteInfoModel Carte(UserInfoModel model)
        {
            return new CarteInfoModel { CarteID = model.ID, Carte = P2PHelper.GetBinaryFormatData(model) };
        }

        [Fact]
        public void StoresReadsMovesAndDeletesCartes()
        {
            // The GUID in the file name gives each run its own path.
            var dal = new UserInfoDAL(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "-info.db"));
            dal.Create(Carte(new UserInfoModel { ID = 1, USER_IDENTITY = "solredex", REAL_NAME = "林晨" }));
            dal.Create(Carte(new UserInfoModel { ID = 3, USER_IDENTITY = "lina", REAL_NAME = "李娜", SEX = true }));

            //RelationshipPanelControl.LoadCards：除自己以外的名片
            var list = dal.GetListArray(" CarteID !='" + Convert.ToString(1).Replace("'", "''") + "' ");
            Assert.Equal(3, Assert.Single(list).CarteID);

            //UserInfoControl.menuItem_Click：移动到其他分组
            var userModel = P2PHelper.RetrieveObject(dal.GetModel(3).Carte) as UserInfoModel;
            userModel.GroupID = 7;
            // The update is keyed by the unchanged CarteID 3; REAL_NAME is checked to show that
            // the other fields survive.
            dal.Update(Carte(userModel));
            var moved = (UserInfoModel)P2PHelper.RetrieveObject(dal.GetModel(3).Carte);
            Assert.Equal(7, moved.GroupID);
            Assert.Equal("李娜", moved.REAL_NAME);

            dal.Delete(3);
            Assert.Null(dal.GetModel(3));
            // Card 1 must survive deleting card 3.
            Assert.NotNull(dal.GetModel(1));
        }
    }
}
