/*
 * Wraps a MongoDB client with methods that work on BsonDocument collections. Documents are parsed
 * from JSON text, looked up or updated by a single string equality filter, and results are
 * returned as strings. The client is built once per instance from a static connection string.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValsaTor.Helpers
{
    class MongoDBHelpers
    {
        public MongoDBHelpers()
        {
        }

        /// <summary>
        /// The static connection field is set before any instance is created, so it is ready here
        /// even though it is declared below.
        /// </summary>
        MongoClient dbClient = new MongoClient(connection);
        private static String connection = "mongodb://127.0.0.1:27017";

        /// <summary>
        /// List all databases on this client
        /// </summary>
        /// <returns></returns>
        public List<String> ListMongoDatabases()
        {
            // Each entry is the database's info document rendered as text, not just its name.
            var dbList = dbClient.ListDatabases().ToList();
            var liststr = new List<string>();
            foreach (var bsonobject in dbList)
            {
                liststr.Add(bsonobject.ToString());
            }
            return liststr;
        }

        /// <summary>
        /// Inserts data parsed as JSON into the collection.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="collection"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public string InsertData(string database, string collection, string data)
        {
            try
            {
                // A parse error and a driver error both end in "FAILED", so the caller cannot tell
                // them apart.
                BsonDocument dataParsed = BsonDocument.Parse(data);
                var db = dbClient.GetDatabase(database);
                var col = db.GetCollection<BsonDocument>(collection);
                col.InsertOne(dataParsed);
                return "OK";
            }
            catch (Exception)
            {
                return "FAILED";
            }
        }

        /// <summary>
        /// Looks for the first row that matches {key} equals {value}
        /// </summary>
        public string FindData(string database, string collection, string key, string value)
        {
            var db = dbClient.GetDatabase(database);
            var col = db.GetCollection<BsonDocument>(collection);
            // The value is compared as a BSON string, so a field stored as a number, such as 5,
            // does not match "5". A null return means no document matched.
            var filter = Builders<BsonDocument>.Filter.Eq(key, value);
            return col.Find(filter).FirstOrDefault()?.ToString();
        }

        public List<string> FindMultipleData(string database, string collection, string key, string value)
        {
            var db = dbClient.GetDatabase(database);
            var col = db.GetCollection<BsonDocument>(collection);
            var filter = Builders<BsonDocument>.Filter.Eq(key, value);
            var data = col.Find(filter).ToList();
            var liststr = new List<string>();

            foreach (var bsonobject in data)
            {
                liststr.Add(bsonobject.ToString());
            }
            return liststr;
        }

        public List<string> AllDataFromCollection(string database, string collection)
        {
            var db = dbClient.GetDatabase(database);
            var col = db.GetCollection<BsonDocument>(collection);
            // The empty filter matches every document, and all of them are loaded into memory at
            // once.
            var data = col.Find(new BsonDocument()).ToList();
            var liststr = new List<string>();

            foreach (var bsonobject in data)
            {
                liststr.Add(bsonobject.ToString());
            }
            return liststr;
        }

        /// <summary>
        /// This method updates all entries that has {key} equal to {value} and sets the value at the {keyToUpdate} to {newValue}
        /// </summary>
        public string UpdataEntry(string database, string collection, string key, string value, string keyToUpdate, string newValue)
        {
            var db = dbClient.GetDatabase(database);
            var col = db.GetCollection<BsonDocument>(collection);
            var filter = Builders<BsonDocument>.Filter.Eq(key, value);

            var update = Builders<BsonDocument>.Update.Set(keyToUpdate, newValue);

            string status = "";

            try
            {
                // UpdateOne changes at most the first matching document. Set creates keyToUpdate
                // when it is missing, and "OK" is returned even when nothing matched.
                col.UpdateOne(filter, update);
                status = "OK";
            }
            catch (Exception e)
            {
                return "FAILED: \n" + e.ToString();
            }

            return status;
        }

    }

}
