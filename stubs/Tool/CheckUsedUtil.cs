// Stand-in for the host editor's reference checks and thumbnail queue (Yukar.Tool.CheckUsedUtil,
// ThumbnailMaker), which can't be had here: finds catalog items that refer to items being deleted.
using System;
using System.Collections.Generic;
using System.Linq;
using Yukar.Common;
using Yukar.Common.Resource;
using Yukar.Common.Rom;

namespace Yukar.Tool
{
    public static class CheckUsedUtil
    {
        // Items that refer to any of the deleting items from outside: sets through their motions,
        // sprites through their graphics or frame sounds. A sprite belongs to the first set that
        // lists it, which is its holder and not a user. Users are added to outUsers and returned.
        public static IEnumerable<RomItem> checkUsed(List<RomItem> deleting, List<RomItem> outUsers)
        {
            var ids = new HashSet<Guid>(deleting.Select(x => x.guId));
            var held = new HashSet<Guid>();
            var users = new List<RomItem>();
            foreach (var rom in CatalogManager.getSelf().catalog.getFullList().ToList())
            {
                bool uses = false;
                if (rom is NSpriteSet set)
                {
                    foreach (var id in set.motions.Select(m => m.sprite.getGuid()).Distinct())
                        uses |= !held.Add(id) && ids.Contains(id);
                }
                else if (rom is NSprite sprite)
                    uses = sprite.graphics.Any(ids.Contains) || sprite.timeline.Any(f => ids.Contains(f.se));
                if (uses)
                    users.Add(rom);
            }
            outUsers.AddRange(users);
            return users;
        }

        // How many items of the given types use each file.
        public static Dictionary<string, int> GetUsedFilePathCountDic(Catalog catalog, List<Type> types)
        {
            var dic = new Dictionary<string, int>();
            foreach (var rom in catalog.getFullList().ToList())
            {
                if (!types.Contains(rom.GetType()))
                    continue;
                string path = (rom as Texture)?.path ?? (rom as SoundResource)?.path;
                if (!string.IsNullOrEmpty(path))
                    dic[path] = (dic.TryGetValue(path, out int n) ? n : 0) + 1;
            }
            return dic;
        }
    }

    public static class ThumbnailMaker
    {
        // Thumbnail jobs run at once on the thread pool here, so only the built image is dropped.
        public static void removeJob(ResourceItem item)
        {
            Util.DeleteThumbnail(item);
        }
    }
}
