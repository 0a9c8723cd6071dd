/*
 * Maps rows of the Suppliers table to change-notifying supplier objects and wraps the table's
 * select, insert, update and delete statements. Every static method except FromDataReader opens
 * its own connection from Db.Get in a using block, builds one command on it and disposes the
 * connection on exit. FromDataReader builds an object from the reader's current row by column
 * position. GetList and GetById hand it whole rows, while GetSuppliers fills only the name and id.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace sysaNia.Models
{
            
    public partial class Suppliers : ObservableObject
    {
        /// <summary>
        /// The ObservableProperty attribute generates a notifying property from each field with the
        /// m_ prefix removed, such as Id from m_Id; the object initializers below set those
        /// generated properties.
        /// </summary>
        [ObservableProperty] public int? m_Id;
        [ObservableProperty] public string m_Name;
        [ObservableProperty] public string m_Phone;
        [ObservableProperty] public string m_Phone2;
        [ObservableProperty] public string m_Email;
        [ObservableProperty] public int? m_ZipCode;
        [ObservableProperty] public string m_Country;
        [ObservableProperty] public string m_City;
        [ObservableProperty] public string m_Address;
        [ObservableProperty] public string m_Ico;
        [ObservableProperty] public string m_Dic;
        [ObservableProperty] public string m_Fax;

        /// <summary>
        /// Columns are read by ordinal, so SELECT * must return id, name, ICO, DIC, street, city,
        /// index, country, telephone, second telephone, fax and email in that order. Columns 0 and
        /// 4 to 8 have no IsDBNull check, so a NULL in any of them makes the reader throw instead
        /// of yielding a null property.
        /// </summary>
        static Suppliers FromDataReader( IDataReader dr, bool clearPass = true ) {            
            return new Suppliers {
                                             
                Id = dr.GetInt32(0),
                Name = !dr.IsDBNull(1) ? dr.GetString(1) : null,
                Ico = !dr.IsDBNull(2) ? dr.GetString(2) : null,
                Dic = !dr.IsDBNull(3) ? dr.GetString(3) : null,
                Address = dr.GetString(4),
                City = dr.GetString(5),
                ZipCode = dr.GetInt32(6),
                Country = dr.GetString(7),
                Phone = dr.GetString(8),
                Phone2 = !dr.IsDBNull(9) ? dr.GetString(9) : null,
                Fax = !dr.IsDBNull(10)? dr.GetString(10): null,
                Email = !dr.IsDBNull(11) ? dr.GetString(11) : null,
            };
        }


        /// <summary>
        /// Being an iterator, this opens no connection until the caller starts enumerating, and the
        /// connection stays open until enumeration finishes or the enumerator is disposed. Each
        /// object is built from the current row before the next Read moves on.
        /// </summary>
        public static IEnumerable<Suppliers> GetList ( ) {
          using( IDbConnection con = Db.Get() )
          {
            IDbCommand cmd = con.CreateCommand();
            cmd.CommandText = "SELECT * From Suppliers";
            using( IDataReader dr = cmd.ExecuteReader() ) {
              while( dr.Read() )
                    yield return FromDataReader( dr);
            }
          }
        }

        public static Suppliers GetById(int? id )
        {
            using( IDbConnection con = Db.Get() )
            {
                IDbCommand cmd = con.CreateCommand();
                cmd.CommandText = Db.SQL("SELECT * From Suppliers Where id = @id");                
                Db.SetParam(cmd, "@id", id);
                using (IDataReader dr = cmd.ExecuteReader())
                {
                    // Returns null when no row has the given id; if several rows matched, only the
                    // first would be mapped.
                    if (!dr.Read())
                        return null;
                    return FromDataReader(dr);
                }
            }
            
        }

        public static void Add(string  Name,string ICO,string Dic,string Addres,string City,int ZIP,string Country,string Phone,string Phone2,string fax,string email)
        {
            using( IDbConnection con = Db.Get() )
            {
                IDbCommand cmd = con.CreateCommand();
                // Address is written to Street and ZIP to Index, which is bracketed because INDEX
                // is a reserved word in SQL; the id column is not supplied. The column list
                // follows the same order FromDataReader reads.
                cmd.CommandText = Db.SQL ("INSERT INTO [Suppliers] ([name], [ICO], [DIC],[Street],[City],[Index],[Country],[Telephone],[Telephone_two],[Fax],[Email]) VALUES (@Name, @ICO, @Dic, @Addres,@City,@Zip,@Country,@Phone,@Phone2,@Fax,@Email)" );                
                
                Db.SetParam( cmd, "@Name", Name );
                Db.SetParam( cmd, "@ICO",ICO );
                Db.SetParam( cmd, "@Dic", Dic);
                Db.SetParam( cmd, "@Addres", Addres );
                Db.SetParam( cmd, "@City", City );
                Db.SetParam( cmd, "@Zip", ZIP );
                Db.SetParam( cmd, "@Country", Country );
                Db.SetParam( cmd, "@Phone", Phone );
                Db.SetParam( cmd, "@Phone2", Phone2 );
                Db.SetParam( cmd, "@Email", email );
                Db.SetParam( cmd, "@Fax", fax );                
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// When no row has the given id, the statement deletes nothing and this method reports
        /// nothing back.
        /// </summary>
        public static void Delete ( int? Id ) {

            using( IDbConnection con = Db.Get() )
            {
                IDbCommand cmd = con.CreateCommand();
                cmd.CommandText = Db.SQL("DELETE FROM [Suppliers] WHERE [id]=@Id");                
                Db.SetParam( cmd, "@Id", Id );
                cmd.ExecuteNonQuery();
            }
        }

        
        /// <summary>
        /// Takes the same fields as Add with the id first and rewrites every column of the matching
        /// row; an id that matches no row changes nothing.
        /// </summary>
        public static void Update ( int? id,string  Name,string ICO,string Dic,string Addres,string City,int ZIP,string Country,string Phone,string Phone2,string fax,string email) {
            using( IDbConnection con = Db.Get() )
            {
                IDbCommand cmd = con.CreateCommand(); 
                cmd.CommandText = Db.SQL("UPDATE Suppliers SET name = @Name, ICO = @Ico, DIC = @Dic, Street = @Addres, City = @City, [Index] = @Zip, Country = @Country, Telephone = @Phone, Telephone_two = @Phone2, Fax = @Fax, Email = @Email WHERE id = @Id");
                Db.SetParam( cmd, "@Name", Name );
                Db.SetParam( cmd, "@Id", id );
                Db.SetParam( cmd, "@ICO",ICO );
                Db.SetParam( cmd, "@Dic", Dic);
                Db.SetParam( cmd, "@Addres", Addres );
                Db.SetParam( cmd, "@City", City );
                Db.SetParam( cmd, "@Zip", ZIP );
                Db.SetParam( cmd, "@Country", Country );
                Db.SetParam( cmd, "@Phone", Phone );
                Db.SetParam( cmd, "@Phone2", Phone2 );
                Db.SetParam( cmd, "@Email", email );
                Db.SetParam( cmd, "@Fax", fax );                
                cmd.ExecuteNonQuery();
            }
        }
             
        public static List<Suppliers> GetSuppliers() {            
            List<Suppliers> suppliers = new List<Suppliers>();            
            using( IDbConnection con = Db.Get() )
                {
                    IDbCommand cmd = con.CreateCommand();
                    // DISTINCT applies to the name and id pair, so two rows sharing a name still
                    // both appear when their ids differ.
                    cmd.CommandText = "Select Distinct Suppliers.name, Suppliers.id from Suppliers";  
                    using( IDataReader dr = cmd.ExecuteReader() ) {
                        while ( dr.Read() ) {
                            // Only Name and Id are set, leaving all other properties null; a NULL
                            // name makes GetString throw.
                            suppliers.Add( new Suppliers ( ) { Name = dr.GetString ( 0 ) , Id = dr.GetInt32 ( 1 ) } );
                        }
                    }
                }
            
            // The list is fully filled before the connection closes, unlike GetList, and is empty
            // when the table has no rows.
            return suppliers;
        }

    }
}
