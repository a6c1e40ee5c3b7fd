/*
 * Marks a method with SQL parameter descriptions, each giving a name, a value source and a SQL
 * type. It may appear several times on one method.
 */
using System;
using System.Data;

namespace Zenvizo.Data.SqlClient
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ParameterAttribute : Attribute
    {
        public string Name { get; set; }
        public string Source { get; set; }
        public SqlDbType SourceType { get; set; }
    }
}
