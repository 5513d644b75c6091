/*
 * Reads the product list from a CSV file and builds a Product for each distinct code. Each row
 * holds, in order, the code, name, UI resource path, a developing flag, game name and description.
 * ReadCsv clears the list and refills it, disposing the CSV reader afterwards.
 */
#region

using System.Collections.Generic;
using SolroRel.Files;
using Cyvezo.Common;

#endregion

namespace Assets.Scripts.Logicals.Products.Model
{
    public class ProductDescriptionFile
    {
        public class Line
        {
            public string productCode;
            public string productName;
            public string uiResPath;
            public bool developing;
            public string gameName;
            public string description;
        }

        private readonly string _fullName;

        public ProductDescriptionFile(string fileName)
        {
            _fullName = fileName;
            Products = new List<Product>();
        }

        public void ReadCsv()
        {
            Products.Clear();

            using (CsvFile csv = new CsvFile(_fullName))
            {
                ReadFromCsv(csv);
            }
        }

        public List<Product> Products { get; private set; }

        private void ReadFromCsv(CsvFile file)
        {
            List<string> productCodeList = new List<string>();
            for (int index = 0; index < file.Count; index++)
            {
                List<string> row = file.Lines[index].rowValues;

                // A repeated code is logged and skipped, so the first row with that code wins.
                string productCode = row[0];

                if (productCodeList.Contains(productCode))
                {
                    CyvezoDebug.LogError("ProductDescriptionFile读取错误，存在重复的行,productCode = {0}", productCode);
                    continue;
                }

                Line line = new Line();
                line.productCode = productCode;
                line.productName = row[1];
                line.uiResPath = row[2];

                string developingCell = row[3];

                // Only an empty cell or 否 means not developing; any other text, such as 是 or
                // false, marks the product as developing.
                if (string.IsNullOrEmpty(developingCell) || developingCell == "否")
                {
                    line.developing = false;
                }
                else
                {
                    line.developing = true;
                }

                // Cells are read by index, so a row with fewer than six cells throws; rows read
                // before it remain in Products.
                line.gameName = row[4];
                line.description = row[5];

                Product p = new Product(line);

                Products.Add(p);

                productCodeList.Add(productCode);
            }
        }
    }
}
