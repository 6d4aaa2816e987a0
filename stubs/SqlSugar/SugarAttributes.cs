// Stand-in for the SqlSugar ORM, which is not served here: only the two mapping attributes that
// SDbModels puts on its table models.
using System;

namespace SqlSugar
{
    /// <summary>Names the table that a model class maps to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SugarTable : Attribute
    {
        public SugarTable(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }
    }

    /// <summary>Marks how a property maps to its column.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class SugarColumn : Attribute
    {
        public bool IsPrimaryKey { get; set; }

        public bool IsIdentity { get; set; }
    }
}
