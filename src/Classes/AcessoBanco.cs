/*
 * Holds one sqlite-net connection to TALBEZO.sqlite, whose path comes from the platform's
 * ICaminhoBanco service, and offers CRUD on the KeysEcryptedSM and MyChanel tables. The
 * constructor opens the connection and ensures both tables exist, and every method then uses that
 * connection.
 */
#region

using TALBEZO.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

#endregion

namespace TALBEZO.Classes
{
    public class AcessoBanco
    {
        private SQLiteConnection _conexao;

        /// <summary>
        /// Errors are only written to the console; if the connection itself cannot be made,
        /// _conexao stays null and later calls throw NullReferenceException.
        /// </summary>
        public AcessoBanco()
        {
            try
            {
                var config = DependencyService.Get<ICaminhoBanco>();
                _conexao = new SQLiteConnection(config.GetCaminho("TALBEZO.sqlite"));
                // Both branches end by creating both tables; sqlite-net's CreateTable adds a
                // missing table and keeps an existing one with its rows.
                var esquema = _conexao.TableMappings;
                if (esquema.Count() > 0)
                {
                    var migration = new List<string>();
                    if (!migration.Contains(nameof(KeysEcryptedSM)))
                    {
                        _conexao.CreateTable<KeysEcryptedSM>();
                    }

                    if (!migration.Contains("Chanel"))
                    {
                        _conexao.CreateTable<MyChanel>();
                    }
                }
                else if (esquema.Count() == 0)
                {
                    _conexao.CreateTable<KeysEcryptedSM>();
                    _conexao.CreateTable<MyChanel>();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        #region CRUD KeysEcrypted
        public List<KeysEcryptedSM> GetAllKeys()
        {
            return _conexao.Table<KeysEcryptedSM>().ToList();
        }
        public KeysEcryptedSM GetKeybyID(int IdKey)
        {
            // FirstOrDefault gives null when no row has this id.
            return _conexao.Table<KeysEcryptedSM>().Where(a => a.IdKey == IdKey).FirstOrDefault();
        }
        public KeysEcryptedSM GetKeybyName(string name)
        {
            // Nothing here keeps names unique, so this returns the first match, or null.
            return _conexao.Table<KeysEcryptedSM>().Where(a => a.Name == name).FirstOrDefault();
        }
        public void InsertKey(KeysEcryptedSM Key)
        {
            // sqlite-net writes the new auto-incremented IdKey back onto the passed object.
            _conexao.Insert(Key);
        }
        public void DeleteKeys(KeysEcryptedSM Key)
        {
            // Deletes by primary key, so IdKey must hold the stored row's id.
            _conexao.Delete(Key);
        }
        public void UpdateKeys(KeysEcryptedSM Key)
        {
            _conexao.Update(Key);
        }
        /// <summary>
        /// Dropping and recreating empties the table, and new ids restart.
        /// </summary>
        public void truncateKeys()
        {
            _conexao.DropTable<KeysEcryptedSM>();
            _conexao.CreateTable<KeysEcryptedSM>();
        }
        #endregion



        #region CRUD Chanel
        public List<MyChanel> GetAllChanels()
        {
            return _conexao.Table<MyChanel>().ToList();
        }
        public MyChanel GetChanelbyID(int IdChanel)
        {
            return _conexao.Table<MyChanel>().Where(a => a.IdChanel == IdChanel).FirstOrDefault();
        }
        public MyChanel GetChanelbyName(string name)
        {
            return _conexao.Table<MyChanel>().Where(a => a.Name == name).FirstOrDefault();
        }
        public void InsertChanel(MyChanel chanel)
        {
            _conexao.Insert(chanel);
        }
        public void DeleteChanel(MyChanel chanel)
        {
            _conexao.Delete(chanel);
        }
        public void UpdateChanel(MyChanel chanel)
        {
            _conexao.Update(chanel);
        }
        public void truncateChanel()
        {
            // Dropping and recreating empties the table, and new ids restart.
            _conexao.DropTable<MyChanel>();
            _conexao.CreateTable<MyChanel>();
        }
        #endregion

    }
}
