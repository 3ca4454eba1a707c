// PackData: turns each plain JSON table data/<path>.json into the data-file form that ManagerData
// reads, Resources/<path>.txt, with the game's own buhoCryptography.ObjectToBinary (the JSON string
// through BinaryFormatter, as Base64 text). Run from the repository root:
//   dotnet run --project tools/PackData [root]
using System;
using System.IO;

string root = args.Length > 0 ? args[0] : ".";
string data = Path.Combine(root, "data");
foreach (string source in Directory.GetFiles(data, "*.json", SearchOption.AllDirectories))
{
    string name = Path.ChangeExtension(Path.GetRelativePath(data, source), ".txt");
    string target = Path.Combine(root, "Resources", name);
    Directory.CreateDirectory(Path.GetDirectoryName(target));
    File.WriteAllText(target, buhoCryptography.ObjectToBinary(File.ReadAllText(source)));
    Console.WriteLine("Resources/" + name.Replace('\\', '/'));
}
