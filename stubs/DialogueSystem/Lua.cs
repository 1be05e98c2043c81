// Stand-in for the Dialogue System's Lua layer: variables in a dictionary, registered functions by name, calls, Variable["x"] = v, ==/~= joined by "and".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueLua
    {
        internal static readonly Dictionary<string, object> variables = new Dictionary<string, object>();

        public static void SetVariable(string variable, object value)
        {
            variables[variable] = Lua.Normalize(value);
        }
    }

    public static class Lua
    {
        internal static readonly Dictionary<string, KeyValuePair<object, MethodInfo>> functions = new Dictionary<string, KeyValuePair<object, MethodInfo>>();
        static readonly Regex VariablePattern = new Regex(@"^Variable\s*\[\s*""(.*)""\s*\]$");
        static readonly Regex CallPattern = new Regex(@"^(\w+)\s*\((.*)\)$", RegexOptions.Singleline);

        public static void RegisterFunction(string functionName, object target, MethodInfo method)
        {
            functions[functionName] = new KeyValuePair<object, MethodInfo>(target, method);
        }

        /// <summary>
        /// Only assignments to Variable["name"] and calls of registered functions, split at
        /// semicolons and line breaks, run here; the Dialogue System runs any Lua code.
        /// </summary>
        internal static void Run(string code)
        {
            foreach (string line in (code ?? string.Empty).Split('\n', ';'))
            {
                string statement = line.Trim();
                if (statement.Length == 0) continue;
                int eq = statement.IndexOf('=');
                Match variable = eq > 0 && statement[eq + 1] != '=' ? VariablePattern.Match(statement.Substring(0, eq).Trim()) : Match.Empty;
                if (variable.Success) DialogueLua.variables[variable.Groups[1].Value] = Evaluate(statement.Substring(eq + 1).Trim());
                else Evaluate(statement);
            }
        }

        /// <summary>
        /// Clauses joined by "and", each a value or one == or ~= comparison, are all this
        /// understands; the Dialogue System evaluates full Lua, with or, not and ordering
        /// comparisons.
        /// </summary>
        internal static bool IsTrue(string conditions)
        {
            if (string.IsNullOrWhiteSpace(conditions)) return true;
            foreach (string clause in Regex.Split(conditions, @"\s+and\s+"))
            {
                string c = clause.Trim();
                int at = Math.Max(c.IndexOf("=="), c.IndexOf("~="));
                object value = at < 0 ? Evaluate(c) : Equals(Evaluate(c.Substring(0, at).Trim()), Evaluate(c.Substring(at + 2).Trim())) == (c[at] == '=');
                if (value == null || false.Equals(value)) return false;
            }
            return true;
        }

        static object Evaluate(string expression)
        {
            object value;
            Match m = VariablePattern.Match(expression);
            if (m.Success) return DialogueLua.variables.TryGetValue(m.Groups[1].Value, out value) ? value : null;
            if (expression == "nil") return null;
            if (expression == "true" || expression == "false") return expression == "true";
            if (expression.Length > 1 && (expression[0] == '"' || expression[0] == '\'')) return expression.Substring(1, expression.Length - 2);
            double number;
            if (double.TryParse(expression, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
            m = CallPattern.Match(expression);
            KeyValuePair<object, MethodInfo> function;
            if (!m.Success || !functions.TryGetValue(m.Groups[1].Value, out function)) throw new InvalidOperationException("Lua: can't run '" + expression + "'");
            List<string> args = Sequencer.Split(m.Groups[2].Value, ',');
            if (args.Count == 1 && args[0].Length == 0) args.Clear();
            ParameterInfo[] parameters = function.Value.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object arg = i < args.Count ? Evaluate(args[i]) : null;
                values[i] = arg == null ? null : Convert.ChangeType(arg, parameters[i].ParameterType, CultureInfo.InvariantCulture);
            }
            return Normalize(function.Value.Invoke(function.Key, values));
        }

        internal static object Normalize(object value)
        {
            if (value is bool || value is string || !(value is IConvertible)) return value;
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
