// The host's part, as the player does it: container, lab file, registration, then the click menu of one lab object.
using System;
using System.IO;
using Autofac;
using RalvoRo.CommonUI;
using RalvoRo.PlayerCore.Player;
using RalvoRo.VLabPlayerViewPad;
using UnityEngine;
using UnityEngine.UI;

// Fewer than two arguments exit with 2, which is distinct from the 1 returned when errors were
// logged.
if (args.Length < 2)
{
    Console.WriteLine("usage: dotnet run --project example -- <lab file> <entity id>");
    return 2;
}
var player = new VLabParameterMgr();
var builder = new ContainerBuilder();
builder.RegisterInstance(new VLabCommonUIManager()).As<VLabCommonUIManager>();
builder.RegisterInstance(player).As<IVLabParameterMgr>();
DependencyInjection.Container = builder.Build();
PlayerEntry.LoadLab(File.ReadAllText(args[0]), player);
PadRegister.Init();

// The window gets the entity id from the second argument (int.Parse throws on a non-number) and
// the screen centre, which is 960 by 540 with the stub's fixed 1920 by 1080 screen.
var menu = DependencyInjection.Container.Resolve<VLabCommonUIManager>()
    .OpenWnd(typeof(LabObjClickViewModel), new object[] { int.Parse(args[1]), new Vector2(Screen.width / 2f, Screen.height / 2f) });
// Three frames let pending Start, Update and coroutines run before the tree is printed.
Engine.Step(3);
Print(menu.transform, 0);
Console.WriteLine($"errors logged: {Engine.Errors.Count}");
foreach (string error in Engine.Errors)
{
    Console.WriteLine(error);
}
return Engine.Errors.Count == 0 ? 0 : 1;

// An inactive node is skipped along with its whole subtree; each level indents two spaces, and a
// Text's content follows in quotes.
static void Print(Transform node, int depth)
{
    if (!node.gameObject.activeSelf)
    {
        return;
    }
    Text text = node.GetComponent<Text>();
    Console.WriteLine(new string(' ', depth * 2) + node.name + (text != null ? $": \"{text.text}\"" : ""));
    for (int i = 0; i < node.childCount; i++)
    {
        Print(node.GetChild(i), depth + 1);
    }
}
