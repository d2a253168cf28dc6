// Stand-in for the phone: starts MiroLor as MainActivity does and takes typed commands, one a line (see Phone.cs).
using System;
using MiroLor.Host;

var phone = new Phone(Environment.GetEnvironmentVariable("MIROLOR_DB") ?? Phone.LocalDatabase);
Console.WriteLine(phone.Start());
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    if (line.Trim().Length == 0) continue;
    try { Console.WriteLine(phone.Do(line)); }
    catch (Exception e) { Console.WriteLine("! " + e.Message); }
}
