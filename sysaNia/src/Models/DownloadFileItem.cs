using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace sysaNia.Models
{
    /// <summary>
    /// Файл доступный для загрузки
    /// </summary>
    public partial class DownloadFileItem : ObservableObject
    {
        /// <summary>
        /// ID файла
        /// </summary>
        [ObservableProperty]
        private int m_Id;

        /// <summary>
        /// Файл прикреплён к определённой группе
        /// </summary>
        [ObservableProperty]
        private string m_Group;

        /// <summary>
        /// Имя файла
        /// </summary>
        [ObservableProperty]
        private string m_FileName;

        [ObservableProperty]
        private string m_ContentType;

        [ObservableProperty]
        private byte[]? m_Data;

        /// <summary>
        /// Создать объект по набору строк из базы данных
        /// </summary>
        /// <param name="dr">Строки из БД</param>
        /// <returns></returns>
        public static DownloadFileItem FromDataReader(IDataReader dr)
        {
            return new DownloadFileItem()
            {
                Id = dr.GetInt32(0),
                Group = dr.GetString(1),
                FileName = dr.GetString(2),
                ContentType = dr.GetString(3)
            };
        }

        /// <summary>
        /// Получить список файлов из базы данных
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<DownloadFileItem> GetList()
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [id],[group],[file_name],[content_type]" +
                " FROM [downloads]");
            using var dr = com.ExecuteReader();
            while (dr.Read())
                yield return FromDataReader(dr);
        }

        /// <summary>
        /// Получить объект класса по его id из базы данных
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DownloadFileItem? GetById(int id)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [id],[group],[file_name],[content_type]" +
               " FROM [downloads]" +
               " WHERE [id]=@id");
            Db.SetParam(com, "@id", id);
            using var dr = com.ExecuteReader();
            if (!dr.Read())
                return null;
            return FromDataReader(dr);
        }

        /// <summary>
        /// Получение данных файла из базы данных по id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static byte[]? GetFile(int id)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("SELECT [data]" +
                " FROM [downloads]" +
                " WHERE [id]=@id");
            Db.SetParam(com, "@id", id);
            var obj = com.ExecuteScalar();
            if (obj == null || obj == DBNull.Value)
                return null;
            return (byte[])obj;
        }

        /// <summary>
        /// Добавить файл в базу данных
        /// </summary>
        /// <param name="group"></param>
        /// <param name="filename"></param>
        /// <param name="data"></param>
        /// <param name="content_type"></param>
        /// <returns></returns>
        public static int? AddFile(string group, string filename, byte[] data, string content_type)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = "INSERT INTO [downloads] ([group],[file_name],[data],[content_type])" +
                " OUTPUT INSERTED.id" +
                " VALUES (@group, @filename, @data, @content)";
            Db.SetParam(com, "@group", group);
            Db.SetParam(com, "@filename", filename);
            Db.SetParam(com, "@data", data);
            Db.SetParam(com, "@content", content_type);
            try
            {
                return (Nullable<int>)com.ExecuteScalar();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Изменить данные файла по его id
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="group"></param>
        /// <param name="filename"></param>
        /// <param name="data"></param>
        /// <param name="content_type"></param>
        /// <returns></returns>
        public static bool UpdateFile(int fileId, string group, string filename, byte[] data, string content_type)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = "UPDATE [downloads] SET [group] = @group, [file_name] = @filename, [data] = @data, [content_type] = @content" +
                " WHERE [id] = @fileId";
            Db.SetParam(com, "@group", group);
            Db.SetParam(com, "@filename", filename);
            Db.SetParam(com, "@data", data);
            Db.SetParam(com, "@content", content_type);
            Db.SetParam(com, "@fileId", fileId);
            try
            {
                return com.ExecuteNonQuery() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Удалить файл по его id
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteFile(int id)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = Db.SQL("DELETE FROM [downloads] WHERE [id] = @id");
            Db.SetParam(com, "@id", id);
            com.ExecuteNonQuery();
        }

        /// <summary>
        /// Получить файлы по группе
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static IEnumerable<DownloadFileItem> GetFileByGroup(string group)
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = "SELECT * FROM downloads WHERE LOWER([group]) = @group";
            Db.SetParam(com, "@group", group.Trim().ToLower());
            using var dr = com.ExecuteReader();
            while (dr.Read())
                yield return FromDataReader(dr);
        }

        /// <summary>
        /// Получить список групп файлов
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<string> GetGroups()
        {
            using var db = Db.Get();
            var com = db.CreateCommand();
            com.CommandText = "SELECT DISTINCT [group] FROM downloads ORDER BY [group]";
            using var dr = com.ExecuteReader();
            while (dr.Read())
                if (!dr.IsDBNull(0))
                    yield return dr.GetString(0);
        }
    }
}
