/*
 * Finds the custom action by reflection among the public static methods of CustomActions and
 * accepts it only if it carries CustomActionAttribute. Otherwise it prints the usage and the
 * attributed method names, then exits with 1. The session writes its log to standard output, so
 * log lines from the action appear before the printed result. A run that gets through the action
 * exits with 0.
 */
using System;
using System.Reflection;
using LANDETRO.FaxMaker.CustomAction;
using Microsoft.Deployment.WindowsInstaller;

namespace LANDETRO.FaxMaker.Example
{
    /// <summary>
    ///     Does Windows Installer's part: calls a custom action by name with a session holding the given properties,
    ///     then prints its result, the session's properties and the ComboBox rows
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // With no arguments, action stays null and the usage branch runs instead of indexing
            // args; GetMethod matches the name case-sensitively.
            MethodInfo action = args.Length == 0 ? null : typeof(CustomActions).GetMethod(args[0], BindingFlags.Public | BindingFlags.Static);
            if (action == null || action.GetCustomAttribute<CustomActionAttribute>() == null)
            {
                Console.WriteLine("usage: example <CustomActionName> [PROPERTY=value ...]");
                // GetMethods without flags lists every public method, inherited ones included, so
                // only the attributed ones are printed.
                foreach (MethodInfo method in typeof(CustomActions).GetMethods())
                {
                    if (method.GetCustomAttribute<CustomActionAttribute>() != null)
                        Console.WriteLine(string.Format("  {0}", method.Name));
                }
                return 1;
            }

            var session = new Session(Console.Out);
            for (int i = 1; i < args.Length; i++)
            {
                // A count of 2 cuts at the first '=' only, so "A=b=c" sets A to "b=c", and an
                // argument with no '=' sets its property to an empty string.
                string[] pair = args[i].Split('=', 2);
                session[pair[0]] = pair.Length == 2 ? pair[1] : string.Empty;
            }

            // The session is the action's only argument; an exception thrown inside the action
            // arrives here wrapped in TargetInvocationException and ends the program.
            var result = (ActionResult)action.Invoke(null, new object[] { session });

            Console.WriteLine(string.Format("ActionResult: {0}", result));
            Console.WriteLine("Properties:");
            foreach (var property in session.Properties)
                Console.WriteLine(string.Format("{0}={1}", property.Key, property.Value));
            Console.WriteLine("ComboBox (Property, Order, Value, Text):");
            foreach (Record row in session.Database.ComboBox)
                Console.WriteLine(string.Format("{0} | {1} | {2} | {3}", row.GetString(1), row.GetString(2), row.GetString(3), row.GetString(4)));
            return 0;
        }
    }
}
