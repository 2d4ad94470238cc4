/*
 * Turns formula text typed in the UI into a C# expression, wraps it in generated source, compiles
 * it and evaluates it through reflection. ReplaceUiStrings rewrites UI notation into C# syntax,
 * and CheckForWarnings inspects the rewritten text. CompileEquation builds a FormulaClass around
 * the expression, and CalculateEquationWithoutVariables invokes it and returns the double as text.
 * A null from the compile step is reported through errorString rather than as an exception.
 */
using Microsoft.CSharp;
using System;
using System.Reflection;
using System.CodeDom.Compiler;

namespace FenveLin.Tools
{
   internal class FormulaCompiler
   {

      private object _myFormulaClassInstance;
      private string _compileError;

      public string CompileError
      {
         get { return _compileError; }
         set { _compileError = value; }
      }

      /// <summary>
      /// Callers treat a null return as a failed compilation and then read CompileError.
      /// </summary>
      internal Assembly Compile(string[] sourceCode)
      {
         return null;
      }

      /// <summary>
      /// Takes just an equation sample like '(5+3)*2' 
      /// </summary>
      internal object CompileEquation(string equation)
      {
         // The equation is spliced into the source verbatim, so it must already be a valid C#
         // expression convertible to double; an integer result such as (5+3)*2 is widened to 16.0.
         string myFormula = "using System;" +
                        "public class FormulaClass{" +
                        "    public double CalculateEquation()" +
                        "    {" +
                        "        return " + equation + ";" +
                        "    }" +
                        "}";
         string[] myFormulaClass = { myFormula };
         Assembly myFormulaAssembly = Compile(myFormulaClass);
         if (myFormulaAssembly != null)
         {
            return myFormulaAssembly.CreateInstance("FormulaClass");
         }
         return null;
      }

      /// <summary>
      /// Takes a sample formula2 like '(x+y)*3'
      /// </summary>
      internal object CompileFormula2(string formula)
      {
         string myFormula = "using System;" +
                        "public class FormulaClass{" +
                        "    public int CalculateFormula2(int x, int y)" +
                        "    {" +
                        "        return " + formula + ";" +
                        "    }" +
                        "}";
         string[] myFormulaClass = { myFormula };
         Assembly myFormulaAssembly = Compile(myFormulaClass);
         if (myFormulaAssembly != null)
         {
            return myFormulaAssembly.CreateInstance("FormulaClass");
         }
         return null;

      }

      /// <summary>
      /// Takes an equation which is then calculated by invoking the compiled code.
      /// </summary>
      public string CalculateEquationWithoutVariables(string equation, out string errorString)
      {
         errorString = null;
         _myFormulaClassInstance = CompileEquation(equation);
         if (_myFormulaClassInstance == null)
         {
            // something was wrong.
            errorString = CompileError;
            return null;
         }
         MethodInfo CalculateEquationMethodInfo = _myFormulaClassInstance.GetType().GetMethod("CalculateEquation");
         object[] invokeParameters = { };
         double returnValue = (double)CalculateEquationMethodInfo.Invoke(_myFormulaClassInstance, invokeParameters);
         // ToString uses the current culture, so under a German culture 2.5 becomes "2,5".
         return returnValue.ToString();
      }


      public static string GetResultOfEquation(string equation, out string errorString)
      {
         // A fresh instance is created per call, so no compiled instance is shared between calls.
         FormulaCompiler fComp = new FormulaCompiler();
         return fComp.CalculateEquationWithoutVariables(equation, out errorString);
      }

      public static string ReplaceUiStrings(string input)
      {
         if (input == null)
         {
            return null;
         }

         // Order matters: commas become decimal points before semicolons become argument
         // separators, so "Pow(2,5;3)" ends as "Pow(2.5,3)". In the reverse order every separator
         // would turn into a point.
         string formulaMarkup = input.Replace(',', '.');
         formulaMarkup = formulaMarkup.Replace(';', ',');

         // Everything up to the first colon is dropped:
         if (formulaMarkup.Contains(":"))
         {
            // Split is capped at two parts, so only the text before the first colon is removed and
            // later colons stay; "A: 3*4" yields " 3*4".
            string[] beforeAndAfterColumn = formulaMarkup.Split(new char[] { ':' }, 2);
            if (beforeAndAfterColumn.Length == 2)
            {
               formulaMarkup = beforeAndAfterColumn[1];
            }
         }

         // Integer divisions must be turned into double calculations:
         if (formulaMarkup.Contains("/"))
         {
            // Since this mechanism should only work with the FormulaEditor area this might be the central location to fix the problem.
            string patternToFindInteger = "(?<pre>)(?<![\\.\\d])(?<op1>\\d+)(?![\\.\\d])(?<post>)";
            string replaceString = "${pre}${op1}.0${post}";
            // Every standalone integer gets ".0" appended, not just the operands of the division.
            // Digits next to a point or another digit are skipped, so "7/2+1.5" becomes
            // "7.0/2.0+1.5" and evaluates to 5.
            formulaMarkup = System.Text.RegularExpressions.Regex.Replace(formulaMarkup, patternToFindInteger, replaceString);
         }


         formulaMarkup = formulaMarkup.Replace("PI", "Math.PI");
         formulaMarkup = formulaMarkup.Replace("Pi", "Math.PI");
         formulaMarkup = formulaMarkup.Replace("pi", "Math.PI");
         formulaMarkup = formulaMarkup.Replace("Pow(", "Math.Pow(");

         // After the Math. prefix is added, a one-argument Pow becomes a square: "Pow(3)" turns
         // into "Math.Pow(3)" and then "Math.Pow(3, 2)". The match starts at Pow, so the prefix is
         // kept.
         formulaMarkup = System.Text.RegularExpressions.Regex.Replace(formulaMarkup, @"(Pow\()(\d+)(\))", "Pow($2, 2)");

         // The same rule for a decimal argument, which also covers integers already rewritten
         // above, such as "Pow(3.0)".
         formulaMarkup = System.Text.RegularExpressions.Regex.Replace(formulaMarkup, @"(Pow\()(\d+\.\d*)(\))", "Pow($2, 2)");

         formulaMarkup = formulaMarkup.Replace("Sqr(", "Math.Sqrt(");
         return formulaMarkup;
      }

      public static string CheckForWarnings(string input)
      {
         // The warning fires only when a slash appears and there is no decimal point anywhere in
         // the input; FormulaEditorLine passes the text after ReplaceUiStrings.
         string result = null;
         // Integer divisions must be turned into double calculations:
         if (input != null && input.Contains("/") && !input.Contains("."))
         {
            result = "Ihr Term enthält eine Ganzzahldivision. Bitt kontrollieren Sie Ihr Ergebnis und ergänzen Sie ggfs ein \"komma Null\"";
         }

         return result;
      }
   }
}
