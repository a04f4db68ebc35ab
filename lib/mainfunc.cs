/*
 * Looks up single values in the database named by the POS connection string: each public method
 * passes one parameterized query to ExecuteScalar, which opens a connection through the configured
 * provider factory, and ISDBNULLT turns the result into text. A missing row gives null and a NULL
 * column gives DBNull, and both read back as an empty string, so an unknown user id and a user
 * whose column is NULL give the same result.
 */
using System;
using System.Configuration;
using System.Data.Common;
using dblib;

namespace mainlib
{
    /// <summary>
    /// 共用函式: 使用者與門市資料 (web.config 的 POS 連線)
    /// </summary>
    public class mainfunc
    {
        /// <summary>
        /// Each call opens and disposes its own connection, so the lookups share no state and need
        /// no order of calls.
        /// </summary>
        private object ExecuteScalar(string sql, string name, string value)
        {
            // Without a POS entry in the configuration, setting is null and the next line throws.
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["POS"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(setting.ProviderName);
            using (DbConnection connection = factory.CreateConnection())
            {
                connection.ConnectionString = setting.ConnectionString;
                connection.Open();
                DbCommand command = factory.CreateCommand();
                command.Connection = connection;
                command.CommandText = sql;
                DbParameter parameter = factory.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value;
                command.Parameters.Add(parameter);
                return command.ExecuteScalar();
            }
        }

        public string ISDBNULLT(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        /// <summary>
        /// 使用者的門市, 總部人員為空字串
        /// </summary>
        public string GetUserNO_STORE(string userId)
        {
            return ISDBNULLT(ExecuteScalar("select NO_STORE from dbo.POS_user where USER_ID=@USER_ID", "@USER_ID", userId));
        }

        /// <summary>
        /// 使用者所屬總部的門市代號
        /// </summary>
        public string GetUserNO_STORE_HQ(string userId)
        {
            return ISDBNULLT(ExecuteScalar("select NO_STORE_HQ from dbo.POS_user where USER_ID=@USER_ID", "@USER_ID", userId));
        }

        /// <summary>
        /// 依 NO_STORE 取門市名稱
        /// </summary>
        public cPOS_NM_STORE GetPOS_NM_STORE(cPOS_NM_STORE pi)
        {
            // Writes the name into the object it was given and hands back that same object, not a
            // copy.
            pi.NM_STORE = ISDBNULLT(ExecuteScalar("select NM_STORE from dbo.POS_storedat where NO_STORE=@NO_STORE", "@NO_STORE", pi.NO_STORE));
            return pi;
        }
    }
}
