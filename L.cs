using System; using System.Diagnostics;
class L { static void Main(string[] a) { var p = Process.GetProcessById(int.Parse(a[0])); Console.WriteLine("[" + p.ProcessName + "]"); } }
