// Stand-in for the spreadsheet web service that the game's data tools read (GoogleDocFetcher and
// RuntimeSyncDataController through UnityDataConnector.webServiceUrl), written for this project.
// It holds no data of its own: each sheet is answered from the game's data files in Resources/Data.
using System;
using System.Collections.Generic;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services
{
    /// <summary>
    /// GET ?ssid=..&amp;sheet=NAME&amp;pass=..&amp;action=GetData answers the sheet's rows as a JSON array
    /// (what GoogleDocFetcher.HandleWWW deserialises for that sheet); action=SetData answers success.
    /// A failure answers an HTTP error status, which sets WWW.error: the client's failure path.
    /// </summary>
    public class SheetService
    {
        /// <summary>Where a sheet's rows live in the data files.</summary>
        public class SheetSource
        {
            /// <summary>Prefab file Resources/Data/&lt;Prefab&gt;.prefab.json, or null for a scene table.</summary>
            public string Prefab;
            /// <summary>The component type holding the list (and, for a scene table, the file name).</summary>
            public string Component;
            /// <summary>The list field, dotted for a field of a nested object.</summary>
            public string Field;

            public SheetSource(string prefab, string component, string field)
            {
                Prefab = prefab;
                Component = component;
                Field = field;
            }
        }

        /// <summary>
        /// Sheet name (GoogleDocFetcher.ESheetType) -> the data center field that receives its rows
        /// in GoogleDocFetcher.HandleWWW; the prefab names are the ones GameDataCenter.CheckDataObj
        /// loads for that data center.
        /// </summary>
        public static readonly Dictionary<string, SheetSource> Sources = new Dictionary<string, SheetSource>(StringComparer.Ordinal)
        {
            { "BodyData", new SheetSource("BodyData", "BodyDataCenter", "BodyDataList") },
            { "Food", new SheetSource("FoodData", "FeedDataCenter", "FeedDataList") },
            { "FoodPack", new SheetSource("FoodPackData", "FeedPackDataCenter", "feedPackList") },
            { "FoodPackPattern", new SheetSource("FoodPackPatternData", "FoodpackPatternDataCenter", "rawData") },
            { "FoodPackPatternProgression", new SheetSource("FoodPackPatternData", "FoodpackPatternDataCenter", "levelProgression") },
            { "LevelData", new SheetSource("BribelixData", "BribelixDataCenter", "bribelixLevel.levelDataList") },
            { "Soil", new SheetSource("SoilData", "SoilDataCenter", "soilDataList") },
            { "Environment", new SheetSource("EnvironmentData", "EnvironmentDataCenter", "environmentDataList") },
            { "Treasure", new SheetSource("TreasureData", "TreasureDataCenter", "treasureDataList") },
            { "MoldStages", new SheetSource("MoldData", "MoldDataCenter", "dataList") },
            { "Item", new SheetSource("ItemData", "ItemDataCenter", "itemDataList") },
            { "Shop", new SheetSource("NewShopData", "NewShopDataCenter", "shopDataList") },
            { "Title", new SheetSource("TitleData", "TitleDataCenter", "titleDataList") },
            { "FoodPackProgression", new SheetSource("FoodPackProgressionData", "FoodPackProgressionDataCenter", "dataList") },
            { "Localization", new SheetSource(null, "LocalizationManager", "rawDatarow") },
            { "Tutorial", new SheetSource("TutorialData", "TutorialDataCenter", "rawDataList") },
        };

        private readonly string _resourcesDir;

        public SheetService(string resourcesDir)
        {
            _resourcesDir = resourcesDir;
        }

        public Answer Handle(string action, string sheet)
        {
            if (string.Equals(action, "SetData", StringComparison.OrdinalIgnoreCase))
            {
                // The data files are the one copy of the data; a commit from the tool changes nothing.
                return Answer.Json("{\"result\":\"success\"}", "SetData " + sheet + " (nothing written)");
            }

            if (!string.Equals(action, "GetData", StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Text(400, "Unknown action: " + action);
            }

            string error;
            var rows = ReadRows(sheet, out error);
            if (rows == null)
            {
                return Answer.Text(404, error);
            }

            return Answer.Json(rows.ToString(Formatting.None), string.Format("sheet {0}: {1} rows", sheet, rows.Count));
        }

        /// <summary>The sheet's rows as stored in its data file, or null with the reason.</summary>
        public JArray ReadRows(string sheet, out string error)
        {
            error = null;
            SheetSource source;
            if (string.IsNullOrEmpty(sheet) || !Sources.TryGetValue(sheet, out source))
            {
                error = "Unknown sheet: " + sheet;
                return null;
            }

            if (string.IsNullOrEmpty(_resourcesDir))
            {
                error = "No resources folder";
                return null;
            }

            var dataDir = Path.Combine(_resourcesDir, "Data");
            string file;
            JObject fields;

            if (source.Prefab != null)
            {
                file = Path.Combine(dataDir, source.Prefab + ".prefab.json");
                var prefab = ReadObject(file, out error);
                if (prefab == null)
                {
                    return null;
                }
                fields = FindComponentFields(prefab, source.Component);
                if (fields == null)
                {
                    error = string.Format("No {0} in {1}", source.Component, file);
                    return null;
                }
            }
            else
            {
                file = Path.Combine(dataDir, "Scene", source.Component + ".fields.json");
                fields = ReadObject(file, out error);
                if (fields == null)
                {
                    return null;
                }
            }

            JToken value = fields;
            foreach (var part in source.Field.Split('.'))
            {
                value = value is JObject ? value[part] : null;
            }

            var rows = value as JArray;
            if (rows == null)
            {
                error = string.Format("No list {0}.{1} in {2}", source.Component, source.Field, file);
                return null;
            }
            return rows;
        }

        private static JObject ReadObject(string file, out string error)
        {
            error = null;
            if (!File.Exists(file))
            {
                error = "No data file " + file;
                return null;
            }
            try
            {
                var obj = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal });
                if (obj == null)
                {
                    error = "Empty data file " + file;
                }
                return obj;
            }
            catch (Exception e)
            {
                error = "Unreadable data file " + file + ": " + e.Message;
                return null;
            }
        }

        /// <summary>The fields of the first component of that type, on the prefab's root or below.</summary>
        private static JObject FindComponentFields(JObject node, string componentType)
        {
            var components = node["components"] as JArray;
            if (components != null)
            {
                foreach (var component in components)
                {
                    var type = component["type"];
                    if (type != null && IsType((string)type, componentType))
                    {
                        return component["fields"] as JObject ?? new JObject();
                    }
                }
            }

            var children = node["children"] as JArray;
            if (children != null)
            {
                foreach (var child in children)
                {
                    var childObject = child as JObject;
                    if (childObject == null) continue;
                    var found = FindComponentFields(childObject, componentType);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>"FeedDataCenter" matches "FeedDataCenter" and a namespaced "X.FeedDataCenter".</summary>
        private static bool IsType(string written, string wanted)
        {
            return string.Equals(written, wanted, StringComparison.Ordinal)
                || written.EndsWith("." + wanted, StringComparison.Ordinal);
        }
    }
}
