using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests.Collectors;

/// <summary>
/// Starts the device stand-ins of stubs/ for one test, each with its own settings, loopback port or
/// socat pseudo-terminal pair (Debian's /usr/bin/python3, socat), and kills them when disposed.
/// </summary>
internal sealed class DeviceStandIns : IDisposable
{
    private const string Python = "/usr/bin/python3";
    private readonly List<Process> _processes = new();
    private readonly System.Collections.Concurrent.ConcurrentQueue<string> _errors = new();
    private readonly string _dir = Directory.CreateTempSubdirectory("nw-devices-").FullName;
    private int _count;

    /// <summary>A Modbus TCP slave (stubs/ModbusDevice) with the given values; returns its port.</summary>
    public int ModbusTcp(string json)
    {
        using var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        Start(Python, Stub("ModbusDevice/modbus_device.py"), "tcp", "--host", "127.0.0.1", "--port", port.ToString(), "--config", Settings(json));
        Wait(() =>
        {
            using var client = new TcpClient();
            try { client.Connect(IPAddress.Loopback, port); return true; }
            catch (SocketException) { return false; }
        });
        return port;
    }

    /// <summary>A Modbus RTU slave on a socat pair; returns the end to open.</summary>
    public string ModbusRtu(string json) => OnPair("ModbusDevice/modbus_device.py", "rtu", "--config", Settings(json));

    /// <summary>An IoBox card (stubs/IoBoxCard) on a socat pair; returns the end to open.</summary>
    public string IoBoxCard(string json) => OnPair("IoBoxCard/iobox_card.py", "--config", Settings(json));

    /// <summary>A socat pair with nobody on the other end: a device that never answers.</summary>
    public string SilentPort() => Pair().A;

    private string OnPair(string script, params string[] args)
    {
        var (a, b) = Pair();
        var standIn = Start(Python, new[] { Stub(script) }.Concat(args).Concat(new[] { "--device", b }).ToArray());
        // Ready once it holds the pseudo-terminal open.
        var pts = File.ResolveLinkTarget(b, true)!.FullName;
        Wait(() => Directory.GetFiles($"/proc/{standIn.Id}/fd").Any(fd =>
        {
            try { return File.ResolveLinkTarget(fd, false)?.FullName == pts; }
            catch (IOException) { return false; }   // a descriptor closed meanwhile
        }));
        return a;
    }

    private (string A, string B) Pair()
    {
        var n = ++_count;
        var (a, b) = (Path.Combine(_dir, $"tty{n}A"), Path.Combine(_dir, $"tty{n}B"));
        Start("socat", $"pty,raw,echo=0,link={a}", $"pty,raw,echo=0,link={b}");
        Wait(() => File.Exists(a) && File.Exists(b));
        return (a, b);
    }

    private string Settings(string json)
    {
        var path = Path.Combine(_dir, $"settings{++_count}.json");
        File.WriteAllText(path, json);
        return path;
    }

    private static string Stub(string path)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Backend.sln"))) dir = dir.Parent!;
        return Path.Combine(dir.FullName, "stubs", path);
    }

    private Process Start(string file, params string[] args)
    {
        var info = new ProcessStartInfo(file) { RedirectStandardOutput = true, RedirectStandardError = true };
        args.ToList().ForEach(info.ArgumentList.Add);
        var process = Process.Start(info)!;
        process.OutputDataReceived += (_, _) => { };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) _errors.Enqueue(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        _processes.Add(process);
        return process;
    }

    private void Wait(Func<bool> ready)
    {
        for (var i = 0; i < 100; i++)
        {
            if (_processes.Any(p => p.HasExited)) throw new InvalidOperationException("a stand-in ended: " + string.Join("\n", _errors));
            if (ready()) return;
            Thread.Sleep(100);
        }

        throw new TimeoutException("stand-in not ready");
    }

    public void Dispose()
    {
        foreach (var process in Enumerable.Reverse(_processes))
        {
            if (!process.HasExited) process.Kill();
            process.WaitForExit();
            process.Dispose();
        }

        Directory.Delete(_dir, true);
    }
}
