// Stands in for MathNet.Numerics.Data.Text.DelimitedReader (package MathNet.Numerics.Data.Text, not served):
// only Read<T>(filePath, ...) as ExcelMatrixDataReader calls it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MathNet.Numerics.LinearAlgebra;

namespace MathNet.Numerics.Data.Text
{
    /// <summary>
    /// Creates a <see cref="Matrix{T}"/> from a delimited text file.
    /// </summary>
    public static class DelimitedReader
    {
        /// <summary>
        /// Reads a matrix from a delimited text file: one row per non-empty line, the delimiter is a regular expression
        /// (default white space), an optional header line is skipped, quotes around values are dropped, empty values and
        /// cells past the end of a shorter row take <paramref name="missingValue"/> (if none is given, NaN, or zero when sparse).
        /// </summary>
        public static Matrix<T> Read<T>(string filePath, bool sparse = false, string delimiter = @"\s", bool hasHeaders = false,
            IFormatProvider formatProvider = null, T? missingValue = null)
            where T : struct, IEquatable<T>, IFormattable
        {
            if (string.IsNullOrEmpty(delimiter))
            {
                delimiter = @"\s";
            }

            var lines = File.ReadAllLines(filePath).Select(l => l.Trim()).ToList();
            if (hasHeaders && lines.Count > 0)
            {
                lines.RemoveAt(0);
            }

            var rows = lines.Where(l => l.Length > 0).Select(l => Regex.Split(l, delimiter)).ToList();
            var columns = rows.Count == 0 ? 0 : rows.Max(r => r.Length);
            var matrix = sparse ? Matrix<T>.Build.Sparse(rows.Count, columns) : Matrix<T>.Build.Dense(rows.Count, columns);
            var missing = missingValue ?? (sparse ? default(T) : (T)Convert.ChangeType(double.NaN, typeof(T)));

            for (var i = 0; i < rows.Count; i++)
            {
                for (var j = 0; j < columns; j++)
                {
                    var value = j < rows[i].Length ? rows[i][j].Trim().Trim('"', '\'') : "";
                    if (value.Length == 0)
                    {
                        matrix[i, j] = missing;
                    }
                    else
                    {
                        matrix[i, j] = (T)Convert.ChangeType(value, typeof(T), formatProvider);
                    }
                }
            }

            return matrix;
        }
    }
}
