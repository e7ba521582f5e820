/*
 * Moves lists of objects to and from Excel workbooks by matching public properties to columns.
 * Each object is one row, under a header row of property names.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;

namespace Client.Services
{
    public class ExcelService
    {
        public static byte[] ConvertIEnumerableToBytes<T>(IEnumerable<T> list) where T : class
        {
            var stream = new MemoryStream();
            using (var package = new ExcelPackage(stream))
            {
                var sheet = package.Workbook.Worksheets.Add("T");
                // Passing true writes the property names as row 1, with one row per item below it.
                sheet.Cells.LoadFromCollection(list, true);
                return package.GetAsByteArray();
            }
        }

        public static IEnumerable<T> ConvertExcelPackageToIEnumerable<T>(ExcelPackage package) where T : class, new()
        {
            var properyInfo = typeof(T).GetProperties();
            var answer = new List<T>();
            var sheet = package.Workbook.Worksheets[0];
            var rows = sheet.Dimension.End.Row;
            var columns = sheet.Dimension.End.Column;
            // The sheet needs exactly one column per property, in the order reflection returns the
            // properties. For example, properties Id and Name need Id in A1 and Name in B1. An
            // empty sheet has a null Dimension and throws earlier, at the row count.
            if (properyInfo.Length != columns)
            {
                throw new Exception("Count of columns is not equal to count of (T) type properties");
            }
            for (int column = 1; column <= columns; column++)
            {
                if (sheet.Cells[1, column].Value.ToString() != properyInfo[column - 1].Name)
                {
                    throw new Exception("Invalid column name (T does not have any property with such name)");
                }
            }

            for (var row = 2; row <= rows; row++)
            {
                T obj = new();
                for (int column = 1; column <= columns; column++)
                {
                    // Cells are converted with Convert.ChangeType, so an empty cell throws for a
                    // value-type property and gives null for a reference type.
                    properyInfo[column - 1].SetValue(obj, Convert.ChangeType(sheet.Cells[row, column].Value, properyInfo[column - 1].PropertyType));
                }
                if (obj is null)
                    break;
                answer.Add(obj);
            }

            return answer;
            
        }

    }
}
