/*
 * Method attribute, at most one per method, holding a command's name, type, operation kind and
 * return type.
 */
using System;

namespace Zenvizo.Data.SqlClient
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class CommandAttribute : Attribute
    {
        public string Name { get; set; }
        public CommandTypes CommandType { get; set; }
        public Operations CommandBehavior { get; set; }
        public Type ReturnType { get; set; }
    }
}
