/*
 * Moves categories between the EffectConnect API and SQL Server. RetrieveCategories downloads
 * every category and inserts one staging row per language name. CreateUpdateCategories reads a
 * view that has one row per language, folds those rows back into one category object per
 * identifier and pushes them all in a single PUT. DeleteCategories sends the identifiers listed in
 * a delete view. The methods share only the request wrapper created in the constructor, and each
 * fetches its own connection from ConnectionManager.
 */
using ValsaTor.EffectConnect.Models;
using CCUtilities.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using VaultConnector;

namespace ValsaTor.EffectConnect.Handlers
{
    public class EffectConnectCategoryHandler
    {
        private EffectConnectRequestWrapper RequestWrapper { get; set; }

        public EffectConnectCategoryHandler()
        {
            RequestWrapper = new EffectConnectRequestWrapper();
        }

        public async Task RetrieveCategories()
        {
            var categories = await RequestWrapper.RetrieveCategories();
            foreach (EffectConnectCategory category in categories)
            {
                // A category with names for "nl" and "en" yields two staging rows that share the
                // same identifier and parent.
                foreach (KeyValuePair<string, string> categoryName in category.Name)
                {
                    var retrieveCategoryQuery = @"INSERT INTO [DatahubStaging].[effectconnect_stg].[Categories]
                                              ([CategoryName]
                                              ,[LanguageCode]
                                              ,[CategoryIdentifier]
                                              ,[CategoryParentIdentifier])
                                              VALUES
                                              (@categoryName
                                              ,@languageCode
                                              ,@categoryIdentifier
                                              ,@categoryParentIdentifier )";

                    // Only the first Path entry is stored as the parent. An empty path is stored
                    // as an empty string, not NULL.
                    List<SqlParameter> retrieveCategory = new List<SqlParameter>
                               {
                                  new("@categoryName", categoryName.Value),
                                  new("@languageCode", categoryName.Key),
                                  new("@categoryIdentifier", category.Identifier),
                                  new("@categoryParentIdentifier", category.Path.FirstOrDefault() ?? "")
                               };

                    SqlHelper.ExecuteNonQueryMsSql(retrieveCategoryQuery,
                        ConnectionManager.GetDatahubConnection(),
                        retrieveCategory);
                }
            }

            Console.WriteLine($"Retrieved {categories.Count} categories");
        }

        public async Task CreateUpdateCategories()
        {
            var categories = new List<EffectConnectCategory>();
            // ABS makes SQL Server compare identifiers as numbers, so "9" sorts before "10". This
            // also means every identifier in the view must convert to a number.
            var query = @"SELECT [CategoryType]
                                 ,[CategoryName]
                                 ,[LanguageCode]
                                 ,[CategoryIdentifier]
                                 ,[CategoryParentIdentifier]
                           FROM [DatahubSubscriber_EffectConnect].[dbo].[vCategoriesToCreateUpdate]
                           ORDER BY [CategoryType], ABS([CategoryIdentifier]), [LanguageCode]";

            var dataTable = SqlHelper.GetDataTableMsSql(query,
                        ConnectionManager.GetDatahubConnection());

            var stopwatch = new Stopwatch();
            stopwatch.Start();

            // GroupBy keeps groups in the order their keys first appear, so the SQL ordering
            // carries through. Each group holds all the language rows of one identifier.
            var groupedRows = dataTable
                                .AsEnumerable()
                                .GroupBy(row => row.Field<string>("CategoryIdentifier"))
                                .Select(group => group.ToList())
                                .ToList();

            stopwatch.Stop();

            Console.WriteLine($"Grouping took: {stopwatch.Elapsed}");

            var categoryStopwatch = new Stopwatch();
            categoryStopwatch.Start();

            foreach (var categoryGroup in groupedRows)
            {
                var category = new EffectConnectCategory();
                // The identifier and parent come from the group's first row only, so the view is
                // expected to repeat the same parent on every language row of a category.
                category.Identifier = categoryGroup[0].Field<string>("CategoryIdentifier");
                var categoryParent = categoryGroup[0].Field<string>("CategoryParentIdentifier");
                // A null or empty parent gives an empty Path list, which serializes as [] rather
                // than null.
                if (!string.IsNullOrEmpty(categoryParent))
                {
                    category.Path = new List<string>() { categoryParent };
                }
                else
                {
                    category.Path = new List<string>() { };
                }
                category.Name = new Dictionary<string, string>();

                foreach (var translation in categoryGroup)
                {
                    // Name is keyed by language code. A duplicate LanguageCode within one
                    // identifier makes Dictionary.Add throw an ArgumentException, which stops the
                    // whole run before anything is sent.
                    category.Name.Add(translation.Field<string>("LanguageCode"), translation.Field<string>("CategoryName"));
                }

                categories.Add(category);
            }

            categoryStopwatch.Stop();

            Console.WriteLine($"Creating categories took: {categoryStopwatch.Elapsed}");

            // All categories go in one request. A failed status is only written to the console and
            // is not thrown.
            var response = await RequestWrapper.CreateUpdateCategories(categories);

            if (response.IsSuccessStatusCode)
            {
                Console.WriteLine($"Created/Updated {categories.Count} categories");
            }
            else
            {
                Console.WriteLine($"ERROR in Created/Updated {categories.Count} categories");
            }
        }

        public async Task DeleteCategories()
        {
            var query = @"SELECT [CategoryIdentifier]
                           FROM [DatahubSubscriber_EffectConnect].[dbo].[vCategoriesToDelete]";

            var categoryIdentifiers = SqlHelper.GetDataTableMsSql(query,
                        ConnectionManager.GetDatahubConnection())
                         .AsEnumerable()
                         .Select(x => x.Field<string>("CategoryIdentifier"))
                         .ToArray();

            // If the view is empty, the request is still sent, with an empty categoryIdentifiers
            // array.
            var deleteCategories = new Dictionary<string, string[]>();
            deleteCategories.Add("categoryIdentifiers", categoryIdentifiers);

            await RequestWrapper.DeleteCategories(deleteCategories);
        }
    }
}
