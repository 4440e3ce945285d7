/*
 * The "author" switch of the example: the table-authoring side of the game, which the Unity editor
 * tools did. The packs' tables are written out below. Run starts a fresh editor save, gives each
 * table an id through MetaTable, keeps it in the editor's table dictionary (Data/Data.bin in the
 * save folder, categoryId = pack index), then exports from that dictionary the two resources the
 * game loads: Resources/tables.txt (table id -> TableAssetData) and Resources/MetaGroup.txt (pack
 * name -> its table ids). Pack names and order must match Resources/pack.json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using GamepalyData;

public static class Authoring
{
    /// <summary>
    /// One table: 7 rows of { clue, answer } and the 20 keys as 4 rows of 5, read row by row. Each
    /// key is a piece of one answer; an answer's pieces, in reading order, spell it exactly.
    /// </summary>
    private class Table
    {
        public readonly string[,] questions;
        public readonly string[,] keys;

        public Table(string[,] questions, string[,] keys)
        {
            this.questions = questions;
            this.keys = keys;
        }

        public TableData ToTableData(int categoryId)
        {
            var question = new QuestionData[questions.GetLength(0)];
            for (int i = 0; i < question.Length; i++)
            {
                question[i] = new QuestionData { Clue = questions[i, 0], Answer = questions[i, 1] };
            }
            return new TableData { categoryId = categoryId, questionData = question, optionButton = keys };
        }
    }

    private class Pack
    {
        public readonly string name;
        public readonly Table[] tables;

        public Pack(string name, params Table[] tables)
        {
            this.name = name;
            this.tables = tables;
        }
    }

    // In pack.json order: each pack's index is the categoryId of its tables.
    private static readonly Pack[] packs =
    {
        new Pack("حیوانات",
            new Table(new[,]
            {
                { "حیوانی با گردن بسیار بلند", "زرافه" },
                { "پرنده ای که حرف زدن را تقلید می کند", "طوطی" },
                { "حیوانی با گوش های دراز که هویج دوست دارد", "خرگوش" },
                { "حشره ای با بال های رنگارنگ", "پروانه" },
                { "حیوان کیسه دار استرالیا", "کانگورو" },
                { "بزرگترین پرنده جهان که پرواز نمی کند", "شترمرغ" },
                { "پستاندار باهوش دریا", "دلفین" }
            },
            new[,]
            {
                { "پر", "شتر", "مر", "خر", "دل" },
                { "کا", "گو", "طو", "نگو", "وا" },
                { "فی", "ز", "ن", "غ", "نه" },
                { "را", "رو", "فه", "طی", "ش" }
            }),
            new Table(new[,]
            {
                { "حیوان خانگی که میو میو می کند", "گربه" },
                { "حیوانی که از پشم آن لباس می بافند", "گوسفند" },
                { "پرنده شکاری تیزبین", "عقاب" },
                { "حشره ای که عسل می سازد", "زنبور" },
                { "پرنده قطب جنوب با لباس سیاه و سفید", "پنگوئن" },
                { "پستانداری که شب ها پرواز می کند", "خفاش" },
                { "جانور دریایی با هشت بازو", "اختاپوس" }
            },
            new[,]
            {
                { "زن", "خ", "اخ", "فا", "گو" },
                { "گر", "بو", "ع", "سف", "پنگ" },
                { "و", "ر", "قا", "تا", "ند" },
                { "ش", "ب", "پوس", "ئن", "به" }
            })),
        new Pack("میوه و سبزی",
            new Table(new[,]
            {
                { "میوه ای که روی سر نیوتن افتاد", "سیب" },
                { "میوه بزرگ و سبز شب یلدا", "هندوانه" },
                { "میوه نارنجی پر از ویتامین ث", "پرتقال" },
                { "سبزی نارنجی که خرگوش دوست دارد", "هویج" },
                { "میوه خوشه ای که از آن کشمش می سازند", "انگور" },
                { "سبزی بنفش رنگ", "بادمجان" },
                { "میوه تابستانی که برگه آن را خشک می کنند", "زردآلو" }
            },
            new[,]
            {
                { "هن", "با", "سی", "زرد", "آ" },
                { "دم", "دو", "ا", "پر", "جان" },
                { "ان", "نه", "ب", "گو", "تق" },
                { "هو", "ر", "لو", "یج", "ال" }
            })),
        new Pack("شهرها",
            new Table(new[,]
            {
                { "پایتخت ایران", "تهران" },
                { "نصف جهان", "اصفهان" },
                { "شهر حافظ و سعدی", "شیراز" },
                { "شهری با بازار سرپوشیده بزرگ در آذربایجان", "تبریز" },
                { "شهر امام رضا", "مشهد" },
                { "شهری در غرب ایران با طاق بستان", "کرمانشاه" },
                { "شهری با غار علیصدر", "همدان" }
            },
            new[,]
            {
                { "ته", "تب", "م", "کر", "ر" },
                { "شی", "اص", "را", "فه", "مان" },
                { "هم", "شاه", "شه", "ز", "دا" },
                { "ران", "د", "یز", "ن", "ان" }
            })),
        new Pack("English",
            new Table(new[,]
            {
                { "A yellow fruit that monkeys love", "banana" },
                { "The colour of a clear sky", "blue" },
                { "A place where you borrow books", "library" },
                { "The season after winter", "spring" },
                { "The largest land animal", "elephant" },
                { "You write and draw with it", "pencil" },
                { "A machine that runs programs", "computer" }
            },
            new[,]
            {
                { "el", "sp", "pe", "com", "ban" },
                { "nc", "eph", "ant", "ri", "a" },
                { "il", "na", "bl", "pu", "li" },
                { "ng", "ter", "bra", "ry", "ue" }
            })),
        new Pack("ورزش",
            new Table(new[,]
            {
                { "ورزشی با یازده بازیکن در هر تیم", "فوتبال" },
                { "ورزش پهلوانی ایران روی تشک", "کشتی" },
                { "ورزشی در استخر", "شنا" },
                { "ورزشی با تور بلند که توپ را با دست می زنند", "والیبال" },
                { "وسیله ای با دو چرخ و رکاب", "دوچرخه" },
                { "بازی فکری با شاه و وزیر", "شطرنج" },
                { "ورزشی با راکت و توپ زرد کوچک", "تنیس" }
            },
            new[,]
            {
                { "شط", "فو", "ت", "ک", "دو" },
                { "ش", "تب", "وا", "نی", "لی" },
                { "بال", "چر", "نا", "خه", "شت" },
                { "رن", "ی", "ال", "ج", "س" }
            }))
    };

    public static void Run()
    {
        Directory.CreateDirectory(DataStore.DataPath + "/Data");
        Directory.CreateDirectory(Application.dataPath + "/Resources");

        // A fresh editor save: the id counter starts at 1 and the table dictionary is empty.
        DataStore.CreateMetaTable();
        DataStore.CreateTableDictionary2(new Dictionary<int, TableData>());

        // Saved one by one, as the editor saves a table: take an id, record it, store the table.
        for (int p = 0; p < packs.Length; p++)
        {
            foreach (Table table in packs[p].tables)
            {
                MetaTable meta = DataStore.LoadMetaTable();
                int id = meta.RemoveSuitId();
                DataStore.SaveMetaTable(meta);
                DataStore.SaveSpacificTable2(table.ToTableData(p), id);
            }
        }

        // Export from the editor's dictionary: the game's tables and each pack's table ids.
        var editorTables = DataStore.LoadTableDictionary2().OrderBy(pair => pair.Key).ToList();
        var tables = new Dictionary<int, TableAssetData>();
        foreach (var pair in editorTables)
        {
            tables.Add(pair.Key, new TableAssetData(pair.Value.questionData, pair.Value.optionButton));
        }
        var groups = new Dictionary<string, int[]>();
        for (int p = 0; p < packs.Length; p++)
        {
            groups.Add(packs[p].name,
                editorTables.Where(pair => pair.Value.categoryId == p).Select(pair => pair.Key).ToArray());
        }
        DataStore.SaveTableToDic(tables, GameManager.cryptKey);
        DataStore.SaveMetaGroupToDic(groups);

        foreach (var group in groups)
        {
            Console.WriteLine("pack {0}: tables {1}", group.Key, string.Join(", ", group.Value));
        }
        Console.WriteLine("wrote {0}/Resources/tables.txt ({1} tables) and MetaGroup.txt",
            Application.dataPath, tables.Count);
    }
}
