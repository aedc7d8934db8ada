// The stand-in device (the host's part, not Android): starts the launcher's MainLauncher activity
// and plays the user's fingers, buttons and the system's broadcasts from commands on standard
// input, one a line. See shared/DEVICE.md.
using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Newtonsoft.Json;
using StandIn;

namespace Device
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string profilePath = Path.Combine(AppContext.BaseDirectory, "profile.json");
            string dataDir = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--profile") profilePath = args[i + 1];
                else if (args[i] == "--data") dataDir = args[i + 1];
                else { Console.Error.WriteLine("usage: Device [--profile FILE] [--data DIR]"); return 2; }
            }
            dataDir ??= Directory.CreateTempSubdirectory("device-").FullName;
            Directory.CreateDirectory(dataDir);

            var profile = JsonConvert.DeserializeObject<Profile>(File.ReadAllText(profilePath));
            StandIn.Device.Boot(profile, dataDir, Console.Out);
            var activityType = typeof(Com.TalmeRex.Launcher.Windows10.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false)
                    .Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            Run(() => StandIn.Device.Launch(activityType));

            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                Run(() => Execute(line));
            }
            Run(StandIn.Device.Quit);
            return 0;
        }

        // Runs a step, then what it left due on the main looper, then a draw pass; a failure is
        // printed and the device goes on.
        static void Run(Action step)
        {
            try
            {
                step();
                StandIn.Device.RunDue();
                Screen.Draw();
            }
            catch (Exception e)
            {
                var inner = e is AggregateException a && a.InnerException != null ? a.InnerException : e;
                StandIn.Device.Print("error: " + (inner is CommandException ? "" : inner.GetType().Name + ": ") + inner.Message);
            }
        }

        static void Execute(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            switch (command)
            {
                case "dump":
                    StandIn.Device.Out.Write(Screen.Dump(rest.Length == 0 ? null : Target(rest)));
                    StandIn.Device.Out.Flush();
                    break;
                case "tap": Screen.Tap(Target(rest)); break;
                case "longtap": Screen.LongTap(Target(rest)); break;
                case "drag":
                    Screen.Drag(Target(Head(words, 2)), int.Parse(words[^2]), int.Parse(words[^1]));
                    break;
                case "touch":
                    Screen.Touch(Target(Head(words, 4)), int.Parse(words[^4]), int.Parse(words[^3]),
                        int.Parse(words[^2]), int.Parse(words[^1]));
                    break;
                case "type":
                case "submit":
                    Screen.Type(Target(words[0]), string.Join(' ', words.Skip(1)), command == "submit");
                    break;
                case "seek": Screen.Seek(Target(Head(words, 1)), int.Parse(words[^1])); break;
                case "check": Screen.Check(Target(Head(words, 1)), words[^1] == "on"); break;
                case "home": StandIn.Device.Home(); break;
                case "rotate": StandIn.Device.Rotate(); break;
                case "broadcast":
                    var intent = new Intent(words[0]);
                    if (words.Length > 1) intent.SetData(Android.Net.Uri.Parse("package:" + words[1]));
                    StandIn.Device.SendBroadcast(intent);
                    break;
                case "install": StandIn.Device.Install(words[0], string.Join(' ', words.Skip(1))); break;
                case "uninstall": StandIn.Device.Uninstall(words[0]); break;
                case "notify": StandIn.Device.Notify(words[0], words[1], string.Join(' ', words.Skip(2))); break;
                case "grant": StandIn.Device.AnswerPermissions(int.Parse(words[0]), true); break;
                case "deny": StandIn.Device.AnswerPermissions(int.Parse(words[0]), false); break;
                case "result":
                    StandIn.Device.AnswerActivityResult(int.Parse(words[0]), words[1] == "ok", words.Length > 2 ? words[2] : null);
                    break;
                case "startservice": StandIn.Device.StartService(words[0]); break;
                case "wait": StandIn.Device.RunLooper(int.Parse(words[0])); break;
                default: throw new CommandException("unknown command " + command);
            }
        }

        // The target is the line less its trailing numbers or words.
        static string Head(string[] words, int tail) => string.Join(' ', words.Take(words.Length - tail));

        static Android.Views.View Target(string target)
            => Screen.FindTarget(target) ?? throw new CommandException("no shown view for " + target);
    }

    class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }
}
