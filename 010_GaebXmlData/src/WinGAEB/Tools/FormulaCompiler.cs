/*
 * Evaluates arithmetic terms typed by the user. ReplaceUiStrings rewrites UI notation into C#
 * syntax, and IsSafeExpression filters characters and identifiers. CompileEquation wraps the term
 * in a small FormulaClass, compiles it in memory with the CodeDOM C# provider and creates an
 * instance. CalculateEquationWithoutVariables invokes that instance by reflection and returns the
 * double as a string. GetResultOfEquation uses a fresh compiler for each call, so CompileError
 * never carries errors from an earlier term.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace WinGAEB.Tools
{
    class FormulaCompiler
    {
        private object myFormulaClassInstance;
        private string _compileError;
        /// <summary>
        /// Compile appends each compiler error text without a separator, so several errors run
        /// together; a filter rejection overwrites the value instead.
        /// </summary>
        public string CompileError
        {
            get { return _compileError; }
            set { _compileError = value; }
        }

        internal System.Reflection.Assembly Compile(string[] sourceCode)
        {
            // Laufzeitumgebung anlegen
            Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
            // Compilereinstellungen vornehmen
            System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters();
            parameters.ReferencedAssemblies.Add("mscorlib.dll");
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.GenerateExecutable = false; // nur eine dll erzeugen
            parameters.GenerateInMemory = true; // ausnahmsweise nur im Arbeitsspeicher!
            // Kompilieren...
            System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(parameters, sourceCode);
            // Wenn Fehler aufgetreten sind...
            if (results.Errors.Count > 0)
            {
                foreach (System.CodeDom.Compiler.CompilerError error in results.Errors)
                {
                    CompileError += error.ErrorText;
                }
                return null;
            }

            return results.CompiledAssembly;
        }

        /// <summary>
        /// Removes every Math.Name token and each listed variable as a whole word. The term passes
        /// only if the rest is digits, '.', ',', + - * / %, parentheses and whitespace. Example:
        /// "Math.Sqrt(16)*2" leaves " (16)*2" and passes, while "2*abs(3)" keeps "abs" and fails.
        /// Null fails.
        /// </summary>
        static Boolean IsSafeExpression(String expression, params String[] variables)
        {
            if (expression == null)
            {
                return false;
            }
            String rest = Regex.Replace(expression, @"\bMath\.[A-Za-z]+\b", " ");
            foreach (String variable in variables)
            {
                rest = Regex.Replace(rest, @"\b" + variable + @"\b", " ");
            }
            return Regex.IsMatch(rest, @"^[0-9\.,\+\-\*/%\(\)\s]*$");
        }

        /// <summary>
        /// The generated CalculateEquation takes no parameters and returns double, so no variables
        /// are allowed. A rejected term yields null with a German message in CompileError.
        /// </summary>
        internal object CompileEquation(string equation)
        {
            if (!IsSafeExpression(equation))
            {
                CompileError = "Der Term enthält unzulässige Zeichen oder Bezeichner.";
                return null;
            }

            // String mit Sourcecode mit Format-Schablone anlegen            
            string code = @"using System;" +
                   "public class FormulaClass" +
                   "{" +
                   "    public double CalculateEquation()" +
                   "    {" +
                   "        return " + equation + ";" +
                   "    }" +
                   "}";

            string[] sourceCode = { code };
            System.Reflection.Assembly objAssembly = Compile(sourceCode);

            if (objAssembly != null)
            {
                return objAssembly.CreateInstance("FormulaClass");
            }

            return null;
        }

        /// <summary>
        /// Same scheme, but x and y pass the filter as variables and the generated method returns
        /// int.
        /// </summary>
        internal object CompileFormula2(string formula)
        {
            if (!IsSafeExpression(formula, "x", "y"))
            {
                CompileError = "Der Term enthält unzulässige Zeichen oder Bezeichner.";
                return null;
            }

            // String mit Sourcecode mit Format-Schablone anlegen            
            string code = @"using System;" +
                "public class FormulaClass" +
                "{" +
                "    public int CalculateFormula2(int x, int y)" +
                "    {" +
                "        return " + formula + ";" +
                "    }" +
                "}";

            string[] sourceCode = { code };
            System.Reflection.Assembly objAssembly = Compile(sourceCode);

            if (objAssembly != null)
            {
                return objAssembly.CreateInstance("FormulaClass");
            }

            return null;
        }

        /// <summary>
        /// Returns null and sets errorString when filtering or compiling fails; otherwise returns
        /// the double result formatted by ToString with the current culture.
        /// </summary>
        public string CalculateEquationWithoutVariables(string equation, out string errorString)
        {
            errorString = null;
            myFormulaClassInstance = CompileEquation(equation);
            if (myFormulaClassInstance == null)
            {
                errorString = CompileError;
                return null;
            }

            Type formulaClass = myFormulaClassInstance.GetType();
            System.Reflection.MethodInfo calculatEquationMethod = formulaClass.GetMethod("CalculateEquation");
            object[] methodParameters = { };
            return ((double)calculatEquationMethod.Invoke(myFormulaClassInstance, methodParameters)).ToString();
        }

        public static String GetResultOfEquation(String equation, out String errorString)
        {
            FormulaCompiler oFormulaCompiler = new FormulaCompiler();
            String result = oFormulaCompiler.CalculateEquationWithoutVariables(equation, out errorString);
            return result;
        }

        /// <summary>
        /// Decimal commas become points, then semicolons become argument separators, e.g.
        /// "Pow(2,5;3)" becomes "Pow(2.5,3)". Null returns null.
        /// </summary>
        public static String ReplaceUiStrings(String input)
        {
            if (input == null)
            {
                return null;
            }
            String ret = input.Replace(',', '.');
            ret = ret.Replace(';', ',');


            // A label before the first colon is dropped, e.g. "Area: 2*3" becomes " 2*3"; only the
            // first colon splits.
            if (ret.Contains(":"))
            {
                String[] inputs = ret.Split(new Char[] { ':' }, 2);
                if (inputs.Length == 2)
                {
                    ret = inputs[1];
                }
            }

            // When a division is present, every integer not touching a digit or point gets ".0".
            // So "7/2" becomes "7.0/2.0" and yields 3.5 instead of integer division 3.
            if (ret.Contains("/"))
            {
                String replacePattern = @"(?<![\d\.])(?<op1>\d+)(?![\d\.])";
                String substitutePattern = @"${op1}.0";
                ret = Regex.Replace(ret, replacePattern, substitutePattern);
            }

            // "PI" is also contained in "Math.PI", so it is replaced before the other spellings.
            ret = ret.Replace("PI", "Math.PI");
            ret = ret.Replace("Pi", "Math.PI");
            ret = ret.Replace("pi", "Math.PI");

            // Pow( gets the Math prefix. A one-argument Pow(n) or Pow(n.m) is then expanded to a
            // square, e.g. "Pow(3)" becomes "Math.Pow(3, 2)".
            ret = ret.Replace("Pow(", "Math.Pow(");
            ret = Regex.Replace(ret, @"(Pow\()(\d+)(\))", "Pow($2, 2)");
            ret = Regex.Replace(ret, @"(Pow\()(\d+\.\d*)(\))", "Pow($2, 2)");

            ret = ret.Replace("Sqr(", "Math.Sqrt(");

            return ret;
        }

        /// <summary>
        /// Returns a German hint when the term has a division but no point at all; otherwise
        /// returns null. FormulaEditorLine shows it as a tooltip.
        /// </summary>
        public static String CheckForWarnings(String input)
        {
            String ret = null;
            if (input != null && input.Contains("/") && !input.Contains("."))
            {
                ret = @"Ihr Term enthält eine Ganzzahldivision. Bitt kontrollieren Sie Ihr Ergebnis und ergänzen Sie ggfs ein ""komma Null""";
            }
            return ret;
        }
    }
}
