/*
 * Reads device data for a cascading selection from a SQLite database that is stored on disk in
 * XOR-scrambled form. DecryptDB copies the stored file into a folder under TEMP and XORs it back
 * into a readable SQLite file. LoadDeviceInfo and GetDBVersion trigger that step, while the other
 * Load methods open the temporary copy as it already stands. The Load methods narrow step by step:
 * manufacturers, then names for a manufacturer, models for a name, countries for a model and
 * carriers for a country, each filtering on fields of the previous pick. Every query opens and
 * disposes its own connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.Composition;
using System.Data.SQLite;

namespace ReibootForAndroid.Database
{
    /// <summary>
    /// Exported under the IDBAccessor contract, so a MEF container can supply this class wherever
    /// that interface is imported.
    /// </summary>
    [Export(typeof(IDBAccessor))]
    public class DBAccessor : IDBAccessor
    {
        //数据库文件夹（固定存储）
        private readonly string DEVICEINFO_DB_PATH = Environment.CurrentDirectory + "\\db\\repair_device.db";
        /*文件夹*/
        private readonly string FOLDER_TEMP_PATH = Environment.GetEnvironmentVariable("TEMP") + "\\peldabex\\db\\";
        //临时文件夹(使用的时候用这个)
        private readonly string DB_TEMP_PATH = Environment.GetEnvironmentVariable("TEMP") + "\\peldabex\\db\\repair_device.db";

        /// <summary>
        /// Returns 0 and replaces infos with one entry per manufacturer. It returns -1 when the
        /// stored database file is missing and -2 when opening or reading fails, and in both cases
        /// infos keeps what the caller passed in.
        /// </summary>
        public int LoadDeviceInfo(ref List<DeviceInfoDB> infos)
        {
            // Refreshes the temporary decrypted copy first, because the query below opens that
            // copy and not the stored file.
            DecryptDB();
            int retCode = -1;

            // DecryptDB has already skipped the copy if the source is absent, so a missing source
            // ends here with -1 even when an older temp copy exists.
            if (!CheckDBSource())
            {
                return retCode;
            }

            List<DeviceInfoDB> DeviceInfoList = new List<DeviceInfoDB>();
            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            // GROUP BY manufacturer yields one row per manufacturer. The other columns in that row
            // come from one of the group's rows as SQLite picks it, so the model, name and other
            // fields describe just one device of that manufacturer.
            string sSql = "SELECT distinct * FROM repair_device group by manufacturer";
            try
            {
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    dataReader = cmd.ExecuteReader();
                    // InfoID is the 1-based position in this result, not a database key: the third
                    // row read gets 3.
                    int index = 1;
                    while (dataReader.Read())
                    {
                        DeviceInfoDB info = new DeviceInfoDB();
                        info.InfoID = index;
                        // Columns are read by name and turned into text with ToString, so a NULL
                        // column becomes an empty string rather than null.
                        info.manufacturer = dataReader["manufacturer"].ToString();
                        info.model = dataReader["model"].ToString();
                        info.device_name = dataReader["device_name"].ToString();
                        info.os_version = dataReader["os_version"].ToString();
                        info.contry = dataReader["contry"].ToString();
                        info.carrier = dataReader["carrier"].ToString();
                        info.csc = dataReader["csc"].ToString();
                        DeviceInfoList.Add(info);
                        index++;
                    }
                }
                infos = DeviceInfoList;
                retCode = 0;
            }
            catch (Exception)
            {
                retCode = -2;
                Console.WriteLine("读取数据库manufacturer函数失败");
            }
            finally
            {
                // This cleanup runs on success and failure alike. Either object may still be null
                // if opening the connection or running the query failed before it was assigned.
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            return retCode;
        }

        //Load Device Name Info
        public void LoadDeviceNameInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> NameInfoList)
        {
            // This list is always handed to the out parameter at the end, with no error code
            // returned. After a read error the caller gets an empty list, or the rows read before
            // the error.
            List<DeviceInfoDB> tmp_NameInfoList = new List<DeviceInfoDB>();

            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            string manufacturer = DeviceInfo.manufacturer;
            // Only the manufacturer field of DeviceInfo filters here, and grouping by device_name
            // returns one row per distinct name within that manufacturer.
            string sSql = "SELECT distinct * FROM repair_device WHERE (manufacturer == @manufacturer) group by (device_name)";
            try
            {
                // Opens the temporary copy without refreshing it, so LoadDeviceInfo or
                // GetDBVersion must already have run for a decrypted file to be there.
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    // The filter value is bound as a parameter, so it is matched as plain data
                    // whatever characters it holds.
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer);
                    dataReader = cmd.ExecuteReader();
                    int index = 1;
                    while (dataReader.Read())
                    {
                        DeviceInfoDB info = new DeviceInfoDB();
                        info.InfoID = index;
                        info.manufacturer = dataReader["manufacturer"].ToString();
                        info.model = dataReader["model"].ToString();
                        info.device_name = dataReader["device_name"].ToString();
                        info.os_version = dataReader["os_version"].ToString();
                        info.contry = dataReader["contry"].ToString();
                        info.carrier = dataReader["carrier"].ToString();
                        info.csc = dataReader["csc"].ToString();
                        tmp_NameInfoList.Add(info);
                        index++;
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine("读取数据库DeviceName函数失败");
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            NameInfoList = tmp_NameInfoList;
        }

        //Load Model Info
        public void LoadModelInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> ModelInfoList)
        {
            List<DeviceInfoDB> tmp_ModelInfoList = new List<DeviceInfoDB>();

            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            string manufacturer = DeviceInfo.manufacturer;
            string device_name = DeviceInfo.device_name;
            // Filters on manufacturer and device_name and returns one row per model. The temp
            // copy, error handling and out list behave as in LoadDeviceNameInfo.
            string sSql = "SELECT distinct * FROM repair_device WHERE (manufacturer == @manufacturer AND device_name == @device_name) group by (model)";
            try
            {
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer);
                    cmd.Parameters.AddWithValue("@device_name", device_name);
                    dataReader = cmd.ExecuteReader();
                    int index = 1;
                    while (dataReader.Read())
                    {
                        DeviceInfoDB info = new DeviceInfoDB();
                        info.InfoID = index;
                        info.manufacturer = dataReader["manufacturer"].ToString();
                        info.model = dataReader["model"].ToString();
                        info.device_name = dataReader["device_name"].ToString();
                        info.os_version = dataReader["os_version"].ToString();
                        info.contry = dataReader["contry"].ToString();
                        info.carrier = dataReader["carrier"].ToString();
                        info.csc = dataReader["csc"].ToString();
                        tmp_ModelInfoList.Add(info);
                        index++;
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine("读取数据库DeviceName函数失败");
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            ModelInfoList = tmp_ModelInfoList;
        }

        public void LoadCountryInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> CountryInfoList)
        {
            List<DeviceInfoDB> tmp_CountryInfoList = new List<DeviceInfoDB>();

            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            string manufacturer = DeviceInfo.manufacturer;
            string device_name = DeviceInfo.device_name;
            string model = DeviceInfo.model;
            // Adds model to the filter and groups by the contry column, giving one row per country
            // for that exact device.
            string sSql = "SELECT distinct * FROM repair_device WHERE (manufacturer == @manufacturer AND device_name == @device_name AND model == @model) group by contry";
            try
            {
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer);
                    cmd.Parameters.AddWithValue("@device_name", device_name);
                    cmd.Parameters.AddWithValue("@model", model);
                    dataReader = cmd.ExecuteReader();
                    int index = 1;
                    while (dataReader.Read())
                    {
                        DeviceInfoDB info = new DeviceInfoDB();
                        info.InfoID = index;
                        info.manufacturer = dataReader["manufacturer"].ToString();
                        info.model = dataReader["model"].ToString();
                        info.device_name = dataReader["device_name"].ToString();
                        info.os_version = dataReader["os_version"].ToString();
                        info.contry = dataReader["contry"].ToString();
                        info.carrier = dataReader["carrier"].ToString();
                        info.csc = dataReader["csc"].ToString();
                        tmp_CountryInfoList.Add(info);
                        index++;
                    }
                }
            }
            catch (Exception)
            {

                Console.WriteLine("读取数据库DeviceName函数失败");
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            CountryInfoList = tmp_CountryInfoList;
        }

        public void LoadCarrierInfo(DeviceInfoDB DeviceInfo, out List<DeviceInfoDB> CarrierInfoList)
        {
            List<DeviceInfoDB> tmp_CarrierInfoList = new List<DeviceInfoDB>();

            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            string manufacturer = DeviceInfo.manufacturer;
            string device_name = DeviceInfo.device_name;
            string model = DeviceInfo.model;
            string country = DeviceInfo.contry;

            // Last step of the cascade: all four selected fields filter, and one row per carrier
            // comes back. Its csc and os_version are taken from one matching row.
            string sSql = "SELECT distinct * FROM repair_device WHERE (manufacturer == @manufacturer AND device_name == @device_name AND model == @model AND contry == @contry) "
                                            + " group by carrier";
            try
            {
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer);
                    cmd.Parameters.AddWithValue("@device_name", device_name);
                    cmd.Parameters.AddWithValue("@model", model);
                    cmd.Parameters.AddWithValue("@contry", country);
                    dataReader = cmd.ExecuteReader();
                    int index = 1;
                    while (dataReader.Read())
                    {
                        DeviceInfoDB info = new DeviceInfoDB();
                        info.InfoID = index;
                        info.manufacturer = dataReader["manufacturer"].ToString();
                        info.model = dataReader["model"].ToString();
                        info.device_name = dataReader["device_name"].ToString();
                        info.os_version = dataReader["os_version"].ToString();
                        info.contry = dataReader["contry"].ToString();
                        info.carrier = dataReader["carrier"].ToString();
                        info.csc = dataReader["csc"].ToString();
                        tmp_CarrierInfoList.Add(info);
                        index++;
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine("读取数据库DeviceName函数失败");
                // Unlike the other Load methods, this one also prints the exception itself.
                Console.WriteLine(err);
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            CarrierInfoList = tmp_CarrierInfoList;
        }

        //解密
        private byte[] Decrypt(byte[] data, string secretKey)
        {
            // The key string becomes its UTF-8 bytes; the eight ASCII letters passed by DecryptDB
            // give an eight-byte key.
            byte[] key = System.Text.Encoding.UTF8.GetBytes(secretKey); //字符串转byte数组
            for (int i = 0; i < data.Length; i++)
            {
                // The key repeats cyclically: with an eight-byte key, byte 9 uses key[1]. The
                // array is changed in place and returned. Running it twice with the same key
                // restores the input, so one routine both scrambles and unscrambles.
                data[i] = (byte)(data[i] ^ key[i % key.Length]); //对数组中每一个元素进行异或
            }
            return data;
        }

        private void DecryptDB()
        {
            string dbPath = DEVICEINFO_DB_PATH;
            string tmpPath = DB_TEMP_PATH;
            string folderPath = FOLDER_TEMP_PATH;
            // Creates the folder under TEMP on first use so the copy below has a destination.
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);   //创建文件夹
            }
            FileInfo fileInfo = new FileInfo(dbPath);
            // If the source is missing, no copy is made and the temp file that an earlier run
            // decrypted, if any, is left as it is.
            if (fileInfo.Exists)
            {
                // Each call starts from a fresh copy of the stored file, overwriting the old one.
                // Repeated calls therefore never XOR an already decrypted file a second time.
                File.Copy(dbPath, tmpPath, true);     //复制文件

                // The whole file is read into memory, transformed and written back over the same
                // temp path.
                byte[] dbByteArray = File.ReadAllBytes(DB_TEMP_PATH);
                byte[] desDbByteArray = Decrypt(dbByteArray, "Peldabex");
                File.WriteAllBytes(DB_TEMP_PATH, desDbByteArray);
            }
        }

        /// <summary>
        /// Checks only the stored source file, not the temporary copy.
        /// </summary>
        private bool CheckDBSource()
        {
            bool bCheck = false;
            if (File.Exists(DEVICEINFO_DB_PATH))
            {
                bCheck = true;
            }
            return bCheck;
        }

        /// <summary>
        /// Returns the version column of the version table, or 1 when the table has no rows or
        /// reading fails.
        /// </summary>
        public int GetDBVersion()
        {
            // Refreshes the temporary copy before reading, like LoadDeviceInfo, so calling this
            // also prepares the file for the other Load methods.
            DecryptDB();
            int version = 1;
            SQLiteConnection dbConnnection = null;
            SQLiteDataReader dataReader = null;
            string sSql = "SELECT * FROM version";
            try
            {
                dbConnnection = new SQLiteConnection("data source=" + DB_TEMP_PATH);
                dbConnnection.Open();
                using (SQLiteCommand cmd = new SQLiteCommand(sSql))
                {
                    cmd.CommandText = sSql;
                    cmd.Connection = dbConnnection;
                    dataReader = cmd.ExecuteReader();
                    // With several rows, the last one read wins. A value that int.Parse cannot
                    // read throws into the catch, leaving whatever version was held before that
                    // row.
                    while (dataReader.Read())
                    {
                        version = int.Parse(dataReader["version"].ToString());
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine("读取数据库Version函数失败");
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (dbConnnection != null)
                {
                    dbConnnection.Dispose();
                }
            }
            return version;
        }
    }
}
