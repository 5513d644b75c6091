/*
 * Describes, as one cached ARPlayPackageRes, the image-recognition resource package used by the
 * sticker game. GetRes builds an ARPlayPackageData on its first call and fills it with two groups
 * from CreatePart1 and CreatePart2. It then wraps the data in an ARPlayPackageRes and keeps it in
 * a static field, which later calls return. Each group names one data set and a list of trackable
 * entries. Every entry follows one naming scheme: resFile and logicalFile are the trackableName
 * with a fixed suffix added. Nothing here loads assets; the builders only fill plain data objects.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.ARplay.Datas;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Sticker
{
    /// <summary>
    /// Holds no instance state: all data lives in the static s_res, so callers use GetRes rather
    /// than the constructor.
    /// </summary>
    class StickerARRes
    {
        /// <summary>
        /// Null until the first GetRes call. After that it holds the one package object, and
        /// nothing in this class clears it, so every later GetRes returns the same reference.
        /// </summary>
        private static Assets.Scripts.Logicals.ARplay.ARPlayPackageRes s_res;

        /// <summary>
        /// Empty constructor; creating an instance has no effect on the cached package.
        /// </summary>
        public StickerARRes()
        {
        }

        /// <summary>
        /// Returns the sticker package, creating it on first use. Because the result is cached, the
        /// tables below are read only once per process. An edit to them shows up only if it is in
        /// place before the first call.
        /// </summary>
        public static Assets.Scripts.Logicals.ARplay.ARPlayPackageRes GetRes()
        {
            // Only the first call, while s_res is still null, builds the package; later calls go
            // straight to the return. The package id, name, path and version are fixed literals,
            // and the group list starts empty so the two groups can be appended.
            if (s_res == null)
            {
                //组装AR识别模块资源包
                Assets.Scripts.Logicals.ARplay.Datas.ARPlayPackageData arRes = new ARPlayPackageData
                {
                    id = 99,
                    name = "魔法贴纸AR识别资源包",
                    path = "sticker/",
                    version = 1,
                    groups = new List<ARPlayGroupData>()
                };
                // Group order is fixed: the first group lands at index 0 of groups and the second
                // at index 1, so any code that picks a group by index depends on this order.
                arRes.groups.Add(CreatePart1());
                // The second group shares no trackableName with the first; each name appears in
                // only one of the two groups.
                arRes.groups.Add(CreatePart2());

                // The data object is handed to the ARPlayPackageRes constructor only after both
                // groups are added, so the wrapper receives the complete group list.
                s_res = new Assets.Scripts.Logicals.ARplay.ARPlayPackageRes(arRes);
            }

            return s_res;
        }

        /// <summary>
        /// Builds the first group: one data set and 28 trackable entries, listed in alphabetical
        /// order of trackableName from air-conditioner to socket. Keeping that order makes a
        /// missing or repeated name easy to spot when the list is edited.
        /// </summary>
        private static ARPlayGroupData CreatePart1()
        {
            // A new group object on each call; in practice GetRes calls this only once because of
            // the cache.
            var group = new ARPlayGroupData();
            group.name = "魔法贴纸AR资源第一组";
            // The group path is left empty, as is the path of every entry below; only the package
            // itself carries a folder path.
            group.path = string.Empty;

            // Each group lists exactly one data set; this name differs from the second group's
            // only in its part suffix.
            group.dataSets = new List<string> { "QCAR/Sticker_part1" };

            // The trackable list starts empty and is filled by the Add calls below, in the order
            // they appear.
            group.trackableDatas = new List<ARPlayTrackableResData>();

            // Naming scheme used by every entry: trackableName is the key, resFile is that key
            // plus ResRoot, and logicalFile is that key plus Controller. For example,
            // air-conditioner gives air-conditionerResRoot and air-conditionerController, keeping
            // the hyphen. screenName is not derived from the key.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "空调",
                trackableName = "air-conditioner",
                path = string.Empty,
                resFile = "air-conditionerResRoot",
                logicalFile = "air-conditionerController",
            });

            // bathroom_cabinet, kitchen_cabinet and shoe_cabinet are distinct keys, and each has
            // its own resource root and controller name.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "浴柜",
                trackableName = "bathroom_cabinet",
                path = string.Empty,
                resFile = "bathroom_cabinetResRoot",
                logicalFile = "bathroom_cabinetController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "烧水壶",
                trackableName = "boiler",
                path = string.Empty,
                resFile = "boilerResRoot",
                logicalFile = "boilerController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "书架",
                trackableName = "bookshelf",
                path = string.Empty,
                resFile = "bookshelfResRoot",
                logicalFile = "bookshelfController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "吸尘器",
                trackableName = "cleaner",
                path = string.Empty,
                resFile = "cleanerResRoot",
                logicalFile = "cleanerController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "衣柜",
                trackableName = "closet",
                path = string.Empty,
                resFile = "closetResRoot",
                logicalFile = "closetController",
            });

            // The key coat_hange is used as written in both derived names, so renaming it means
            // changing all three strings together.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "衣帽架",
                trackableName = "coat_hange",
                path = string.Empty,
                resFile = "coat_hangeResRoot",
                logicalFile = "coat_hangeController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "电脑",
                trackableName = "computer",
                path = string.Empty,
                resFile = "computerResRoot",
                logicalFile = "computerController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "抽油烟机",
                trackableName = "cooker_hood",
                path = string.Empty,
                resFile = "cooker_hoodResRoot",
                logicalFile = "cooker_hoodController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "刀具",
                trackableName = "cutlery",
                path = string.Empty,
                resFile = "cutleryResRoot",
                logicalFile = "cutleryController",
            });

            // desk and desk_lamp are separate entries that only share a prefix, each with its own
            // derived names.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "书桌",
                trackableName = "desk",
                path = string.Empty,
                resFile = "deskResRoot",
                logicalFile = "deskController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "台灯",
                trackableName = "desk_lamp",
                path = string.Empty,
                resFile = "desk_lampResRoot",
                logicalFile = "desk_lampController",
            });

            // dining_chair and dining_table likewise are two separate keys with separate derived
            // names.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "餐椅",
                trackableName = "dining_chair",
                path = string.Empty,
                resFile = "dining_chairResRoot",
                logicalFile = "dining_chairController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "餐桌",
                trackableName = "dining_table",
                path = string.Empty,
                resFile = "dining_tableResRoot",
                logicalFile = "dining_tableController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "梳妆台",
                trackableName = "dresser",
                path = string.Empty,
                resFile = "dresserResRoot",
                logicalFile = "dresserController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "电饭煲",
                trackableName = "electric_cooker",
                path = string.Empty,
                resFile = "electric_cookerResRoot",
                logicalFile = "electric_cookerController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "电风扇",
                trackableName = "electric_fan",
                path = string.Empty,
                resFile = "electric_fanResRoot",
                logicalFile = "electric_fanController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "燃气灶",
                trackableName = "gas_cooker",
                path = string.Empty,
                resFile = "gas_cookerResRoot",
                logicalFile = "gas_cookerController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "电吹风",
                trackableName = "hair_drier",
                path = string.Empty,
                resFile = "hair_drierResRoot",
                logicalFile = "hair_drierController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "室内门",
                trackableName = "interior_door",
                path = string.Empty,
                resFile = "interior_doorResRoot",
                logicalFile = "interior_doorController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "橱柜",
                trackableName = "kitchen_cabinet",
                path = string.Empty,
                resFile = "kitchen_cabinetResRoot",
                logicalFile = "kitchen_cabinetController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "医药箱",
                trackableName = "medkit",
                path = string.Empty,
                resFile = "medkitResRoot",
                logicalFile = "medkitController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "微波炉",
                trackableName = "microwave_oven",
                path = string.Empty,
                resFile = "microwave_ovenResRoot",
                logicalFile = "microwave_ovenController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "手机",
                trackableName = "mobile_phone",
                path = string.Empty,
                resFile = "mobile_phoneResRoot",
                logicalFile = "mobile_phoneController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "冰箱",
                trackableName = "refrigerator",
                path = string.Empty,
                resFile = "refrigeratorResRoot",
                logicalFile = "refrigeratorController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "鞋柜",
                trackableName = "shoe_cabinet",
                path = string.Empty,
                resFile = "shoe_cabinetResRoot",
                logicalFile = "shoe_cabinetController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "淋浴房",
                trackableName = "shower_room",
                path = string.Empty,
                resFile = "shower_roomResRoot",
                logicalFile = "shower_roomController",
            });

            // Last entry of the first group, which holds 28 entries in all.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "插座",
                trackableName = "socket",
                path = string.Empty,
                resFile = "socketResRoot",
                logicalFile = "socketController",
            });

            // Returned to GetRes, which adds it first to the package's group list.
            return group;
        }

        /// <summary>
        /// Builds the second group the same way as CreatePart1, with its own data set and 27
        /// trackable entries. These are also in alphabetical order of trackableName: three
        /// civilization_ entries, eight habit_, six health_, three schedule_, and then seven names
        /// with no prefix, from sofa to window.
        /// </summary>
        private static ARPlayGroupData CreatePart2()
        {
            // A separate group object with separate lists, so nothing is shared with the first
            // group.
            var group = new ARPlayGroupData();
            group.name = "魔法贴纸AR资源第二组";
            group.path = string.Empty;

            // The single data set for this group, again distinguished by its part suffix.
            group.dataSets = new List<string> { "QCAR/Sticker_part2" };

            group.trackableDatas = new List<ARPlayTrackableResData>();

            // Same scheme as the first group: civilization_garbage_throwing yields
            // civilization_garbage_throwingResRoot and civilization_garbage_throwingController.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "扔垃圾",
                trackableName = "civilization_garbage_throwing",
                path = string.Empty,
                resFile = "civilization_garbage_throwingResRoot",
                logicalFile = "civilization_garbage_throwingController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "不乱涂",
                trackableName = "civilization_no_doodle",
                path = string.Empty,
                resFile = "civilization_no_doodleResRoot",
                logicalFile = "civilization_no_doodleController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "节约用水",
                trackableName = "civilization_water_save",
                path = string.Empty,
                resFile = "civilization_water_saveResRoot",
                logicalFile = "civilization_water_saveController",
            });

            // Start of the eight habit_ entries.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "常喝水",
                trackableName = "habit_drink_water",
                path = string.Empty,
                resFile = "habit_drink_waterResRoot",
                logicalFile = "habit_drink_waterController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "端正姿势",
                trackableName = "habit_good_posture",
                path = string.Empty,
                resFile = "habit_good_postureResRoot",
                logicalFile = "habit_good_postureController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "愿分享",
                trackableName = "habit_like_to_share",
                path = string.Empty,
                resFile = "habit_like_to_shareResRoot",
                logicalFile = "habit_like_to_shareController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "爱提问",
                trackableName = "habit_love_to_ask",
                path = string.Empty,
                resFile = "habit_love_to_askResRoot",
                logicalFile = "habit_love_to_askController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "爱整理",
                trackableName = "habit_love_to_tidy",
                path = string.Empty,
                resFile = "habit_love_to_tidyResRoot",
                logicalFile = "habit_love_to_tidyController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "懂礼貌",
                trackableName = "habit_polite",
                path = string.Empty,
                resFile = "habit_politeResRoot",
                logicalFile = "habit_politeController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "常读书",
                trackableName = "habit_reading",
                path = string.Empty,
                resFile = "habit_readingResRoot",
                logicalFile = "habit_readingController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "讲安全",
                trackableName = "habit_safety",
                path = string.Empty,
                resFile = "habit_safetyResRoot",
                logicalFile = "habit_safetyController",
            });

            // Start of the six health_ entries.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "勤洗澡",
                trackableName = "health_bath",
                path = string.Empty,
                resFile = "health_bathResRoot",
                logicalFile = "health_bathController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "爱刷牙",
                trackableName = "health_love_to_brush",
                path = string.Empty,
                resFile = "health_love_to_brushResRoot",
                logicalFile = "health_love_to_brushController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "剪指甲",
                trackableName = "health_nail_cut",
                path = string.Empty,
                resFile = "health_nail_cutResRoot",
                logicalFile = "health_nail_cutController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "上厕所",
                trackableName = "health_toilet",
                path = string.Empty,
                resFile = "health_toiletResRoot",
                logicalFile = "health_toiletController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "洗脸",
                trackableName = "health_washing_face",
                path = string.Empty,
                resFile = "health_washing_faceResRoot",
                logicalFile = "health_washing_faceController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "勤洗手",
                trackableName = "health_washing_hands",
                path = string.Empty,
                resFile = "health_washing_handsResRoot",
                logicalFile = "health_washing_handsController",
            });

            // Start of the three schedule_ entries.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "起床",
                trackableName = "schedule_get_up",
                path = string.Empty,
                resFile = "schedule_get_upResRoot",
                logicalFile = "schedule_get_upController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "吃饭",
                trackableName = "schedule_have_a_meal",
                path = string.Empty,
                resFile = "schedule_have_a_mealResRoot",
                logicalFile = "schedule_have_a_mealController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "睡觉",
                trackableName = "schedule_sleep",
                path = string.Empty,
                resFile = "schedule_sleepResRoot",
                logicalFile = "schedule_sleepController",
            });

            // Entries from here to the end have no category prefix.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "沙发",
                trackableName = "sofa",
                path = string.Empty,
                resFile = "sofaResRoot",
                logicalFile = "sofaController",
            });

            // tea-table keeps its hyphen in the derived names, giving tea-tableResRoot and
            // tea-tableController.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "茶几",
                trackableName = "tea-table",
                path = string.Empty,
                resFile = "tea-tableResRoot",
                logicalFile = "tea-tableController",
            });

            // TV_set is the only trackableName with capital letters, and the derived names keep
            // that case.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "电视机",
                trackableName = "TV_set",
                path = string.Empty,
                resFile = "TV_setResRoot",
                logicalFile = "TV_setController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "旅行箱",
                trackableName = "wardrobe",
                path = string.Empty,
                resFile = "wardrobeResRoot",
                logicalFile = "wardrobeController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "洗衣柜",
                trackableName = "washing_cabinet",
                path = string.Empty,
                resFile = "washing_cabinetResRoot",
                logicalFile = "washing_cabinetController",
            });

            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "洗衣机",
                trackableName = "washing_machine",
                path = string.Empty,
                resFile = "washing_machineResRoot",
                logicalFile = "washing_machineController",
            });

            // Last entry. The second group holds 27 entries, giving 55 across the package.
            group.trackableDatas.Add(new ARPlayTrackableResData
            {
                screenName = "窗户",
                trackableName = "window",
                path = string.Empty,
                resFile = "windowResRoot",
                logicalFile = "windowController",
            });

            // Returned to GetRes, which adds it after the first group.
            return group;
        }
    }
}
