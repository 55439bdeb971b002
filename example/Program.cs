/*
 * Shows the first frame, then answers each input line until quit or end of input.
 */
using System;
using UnityEngine;

Host host = new Host();
host.Frame();
Console.WriteLine(host.Show());
string line;
while (!Application.quitRequested && (line = Console.ReadLine()) != null)
{
	Console.WriteLine(host.Run(line));
}
