/*
 * Stores serialized cards in the CarteInfo table of a local SQLite file, one row per CarteID. The
 * constructor creates the table if it is missing, so a fresh path works on first use. Each call
 * opens its own connection and closes it on return. Writes report whether any row changed, and
 * reads return CarteInfoModel objects holding the raw blob.
 */
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using Solredex.CC.MainModel;

namespace Solredex.CC.MainService
{
    /// <summary>
    /// 本地名片库 info.db
    /// </summary>
    public class UserInfoDAL
    {
        private readonly string m_connectionString;

        public UserInfoDAL(string dbPath)
        {
            m_connectionString = new SqliteConnectionStringBuilder { DataSource = dbPath }.ToString();
            // Passes null so that no parameters are bound, which this table-creation statement
            // doesn't need.
            Execute("CREATE TABLE IF NOT EXISTS CarteInfo (CarteID INTEGER PRIMARY KEY, Carte BLOB)", null);
        }

        #region 增删改

        public bool Create(CarteInfoModel model)
        {
            // A duplicate CarteID violates the primary key and throws, which is why App checks
            // GetModel before calling Create.
            return Execute("INSERT INTO CarteInfo (CarteID, Carte) VALUES (@CarteID, @Carte)", model) > 0;
        }

        public bool Update(CarteInfoModel model)
        {
            // Returns false when no row has this CarteID, since nothing is updated.
            return Execute("UPDATE CarteInfo SET Carte = @Carte WHERE CarteID = @CarteID", model) > 0;
        }

        public bool Delete(int carteID)
        {
            return Execute("DELETE FROM CarteInfo WHERE CarteID = @CarteID", new CarteInfoModel { CarteID = carteID }) > 0;
        }

        private int Execute(string sql, CarteInfoModel model)
        {
            using (var connection = new SqliteConnection(m_connectionString))
            using (var command = new SqliteCommand(sql, connection))
            {
                if (model != null)
                {
                    command.Parameters.AddWithValue("@CarteID", model.CarteID);
                    // A null Carte is stored as an empty blob. For example, the model built by
                    // Delete has no Carte, so it binds zero bytes, which its SQL doesn't use.
                    command.Parameters.AddWithValue("@Carte", model.Carte ?? new byte[0]);
                }
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        #endregion

        #region 查询

        /// <summary>
        /// 按名片ID查找，不存在时返回 null
        /// </summary>
        public CarteInfoModel GetModel(int carteID)
        {
            List<CarteInfoModel> list = GetListArray(" CarteID = " + carteID);
            // Uses only the first row. CarteID is the primary key, so there is at most one.
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// 按条件查询名片
        /// </summary>
        /// <param name="strWhere">SQL 条件，为空时返回全部</param>
        public List<CarteInfoModel> GetListArray(string strWhere)
        {
            var list = new List<CarteInfoModel>();
            // strWhere is appended as raw SQL after WHERE. A null, empty or whitespace strWhere
            // selects every row.
            string sql = "SELECT CarteID, Carte FROM CarteInfo" +
                (string.IsNullOrWhiteSpace(strWhere) ? "" : " WHERE " + strWhere);
            using (var connection = new SqliteConnection(m_connectionString))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Column 1 is read as the raw blob, and deserializing it is left to
                        // callers.
                        list.Add(new CarteInfoModel { CarteID = reader.GetInt32(0), Carte = (byte[])reader[1] });
                    }
                }
            }
            return list;
        }

        #endregion
    }
}
