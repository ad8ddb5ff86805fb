/*
 * Scores an outfit ("look") from the tags of its clothes and records which looks were already
 * evaluated. Evaluate counts tags across the look's distinct items, takes the highest count,
 * clamps it to 1..5 and reports it to analytics. Hash turns a look into a string built from its
 * items' active metastyle ids and colors, resolved against the current clothes inventory. Those
 * hashes go in evaluatedLooks, which Start loads from a JSON file and AddEvaluatedLook saves back,
 * so IsDuplicate also matches looks from earlier runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI;
using LitJson;
using Model;
using UnityEngine;

namespace Services
{
    [Service(typeof(LookEvaluationService))]
    public class LookEvaluationService : Service
    {
        public LookEvaluationService()
        {
        }

        /// <summary>
        /// The score is the highest net count of any single tag among the look's items, so it
        /// rewards items that share a style. For example, tags ["casual","red"] and
        /// ["casual","-red"] give casual=2 and red=0, so the mark is 2.
        /// </summary>
        public int Evaluate(LookEntity lookEntity, IEnumerable<ClothesEntity> items)
        {
            var clothesIds =  lookEntity.GetClothesIds();
            // Only inventory entries whose clothes id belongs to the look are used, narrowed with
            // Distinct keyed on Data.Id so one item is not counted twice.
            var userItems = items.Where(x => clothesIds.Contains(x.ClothesInfo.Id)).Select(x => x.Data).ToArray().Distinct(x => x.Id).ToArray();
            var usedTag = new Dictionary<string, int>();
            foreach (var item in userItems)
            {
                foreach (var tag in item.Tags)
                {
                    // An anti-tag "-x" lowers the count of the tag "x".
                    var key = isAntiTag(tag) ? tag.Substring(1) : tag;
                    if (usedTag.ContainsKey(key) == false)
                        usedTag[key] = 0;
                    if(isAntiTag(tag))
                        usedTag[key]--;
                    else
                        usedTag[key]++;
                }
            }

            // With no tags the dictionary is empty and Max would throw, so the mark falls back to
            // 0.
            var mark = usedTag.Any() ? usedTag.Max(x => x.Value) : 0;
            var maxElements = usedTag.Where(x => x.Value == mark);
            foreach (var item in maxElements)
            {
                Debug.LogFormat("Max value for: {0}. Mark: {1}", item.Key, mark);
            }

            // An empty look (0) or one with only anti-tags (for example -1) still scores 1, and
            // six matching tags still score 5.
            mark = Mathf.Clamp(mark, 1, 5);
            analytics.LookEvaluated(mark);

            return mark;
        }

        private bool isAntiTag(string tag)
        {
            return tag.StartsWith("-");
        }

        /// <summary>
        /// Hash lowercases its result, and the comparison also ignores case, so any saved entry
        /// that differs only in case still counts as a duplicate.
        /// </summary>
        public bool IsDuplicate(LookEntity lookEntity)
        {
            var hash = Hash(lookEntity);
            return evaluatedLooks.Any(x => String.Equals(x, hash, StringComparison.InvariantCultureIgnoreCase));
        }

        private void Start()
        {
            LoadEvaluatedLooks();
        }

        public void AddEvaluatedLook(LookEntity lookEntity)
        {
            var hash = Hash(lookEntity);
            if (!evaluatedLooks.Contains(hash))
            {
                Debug.LogFormat("Add hash: {0}", hash);
                evaluatedLooks.Add(hash);
                SaveEvaluatedLooks();
            }
        }

        /// <summary>
        /// Items are sorted by Data.Id, so the same clothes in any order give the same hash. Ids
        /// that are missing from the current inventory are dropped. For example, metastyle
        /// "Collections/Tops/Shirt" with color "Red" becomes "[tops_shirt|red]".
        /// </summary>
        public static string Hash(LookEntity look)
        {
            if (look == null)
            {
                // A null look gets a fixed marker string instead of throwing.
                return "IsNullLook";
            }
            
            var currentClothes = Registry.GetService<CurrentClothesInventoryService>();
            var clothes = look.Items.Select(x => currentClothes.Current.Items.FirstOrDefault(y => y.ClothesInfo.Id == x.ClothesId)).Where(x => x != null).ToList();
            var orderedClothes = clothes.OrderBy(x => x.Data.Id).ToList();
            var resultHash = string.Empty;

            foreach (var clothesEntity in orderedClothes)
            {
                foreach (var metaItem in clothesEntity.ActiveMetastyleIds)
                {
                    var hashItem = metaItem;
                    var colorDict = clothesEntity.ActiveMetaslyleIdColorDict;
                    // Without a color entry the bare metastyle id is used, so the same item with
                    // and without a color hashes differently.
                    if (!string.IsNullOrEmpty(metaItem) && colorDict != null && colorDict.ContainsKey(metaItem))
                    {
                        hashItem = metaItem + "|" + clothesEntity.ActiveMetaslyleIdColorDict[metaItem];
                    }

                    resultHash += "[" + hashItem + "]";
                }
            }

            return resultHash.ToLowerInvariant().Replace("collections/", string.Empty).Replace("/", "_");
        }

        /// <summary>
        /// If there is no file the list is left as it is. Loaded hashes are merged into the
        /// existing entries, and Distinct removes repeats.
        /// </summary>
        public void LoadEvaluatedLooks()
        {
            if (File.Exists(Path))
            {
                var serializedLooks = File.ReadAllText(Path);
                evaluatedLooks.AddRange(JsonMapper.ToObject<List<string>>(serializedLooks));
                evaluatedLooks = evaluatedLooks.Distinct().ToList();
                Debug.Log("Load looks from save");
            }
        }

        /// <summary>
        /// The whole list is rewritten on every save. AddEvaluatedLook saves only when the hash is
        /// new.
        /// </summary>
        public void SaveEvaluatedLooks()
        {
            var serializedLooks = JsonMapper.ToJson(evaluatedLooks);
            Debug.Log("Write serialized looks to " + Path);
            File.WriteAllText(Path, serializedLooks);
        }
        
        private string Path
        {
            // The file name has no extension and lives under Application.persistentDataPath, so it
            // survives app restarts.
            get { return System.IO.Path.Combine(Application.persistentDataPath, "evaluatedLooks"); }
        }

        [SerializeField]
        private List<string> evaluatedLooks = new List<string>();

        [FromRegistry]
        private AnalyticsService analytics;
    }
}
