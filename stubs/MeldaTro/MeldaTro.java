// Stand-in for the vendor's IPMI command-line tool (MeldaTro.jar) and the BMCs it talks to.
// Run as: java -jar MeldaTro.jar <ip> <user> <password> <command...>
// The BMCs are sections of a plain-text data file (format in devices.txt), named by the
// environment variable MELDATRO_DEVICES or else devices.txt beside the jar. No network is used.
import java.nio.channels.FileChannel;
import java.nio.channels.FileLock;
import java.nio.file.Files;
import java.nio.file.Path;
import java.nio.file.Paths;
import java.nio.file.StandardCopyOption;
import java.nio.file.StandardOpenOption;
import java.time.Instant;
import java.util.ArrayList;
import java.util.Arrays;
import java.util.LinkedHashMap;
import java.util.List;
import java.util.Map;
import java.util.function.Function;
import static java.nio.charset.StandardCharsets.UTF_8;

public class MeldaTro
{
    static final String[] FAN_MODES = { "Standard Speed", "Full Speed", "Optimal Speed", "PUE2 Optimal Speed", "Heavy IO Speed", "PUE3 Optimal Speed" };
    static final String[][] FRU = {
        { "CT", "Chassis Type" }, { "CP", "Chassis Part Number" }, { "CS", "Chassis Serial Number" },
        { "BDT", "Board mfg. Date/Time" }, { "BM", "Board Manufacturer Name" }, { "BPN", "Board Product Name" },
        { "BS", "Board Serial Number" }, { "BP", "Board Part Number" }, { "PM", "Product Manufacturer Name" },
        { "PN", "Product Name" }, { "PPM", "Product PartModel Number" }, { "PV", "Product Version" },
        { "PS", "Product Serial Number" }, { "PAT", "Product Asset Tag" } };
    static Path file;

    public static void main(String[] args) throws Exception
    {
        if (args.length < 4)
        {
            fail("Usage: java -jar MeldaTro.jar <ip> <user> <password> <command...>", 2);
        }
        String env = System.getenv("MELDATRO_DEVICES");
        file = env != null && !env.isEmpty() ? Paths.get(env)
            : Paths.get(MeldaTro.class.getProtectionDomain().getCodeSource().getLocation().toURI()).getParent().resolve("devices.txt");
        String ip = args[0].trim(), user = args[1], pwd = args[2];
        String cmd = String.join(" ", Arrays.copyOfRange(args, 3, args.length));
        Map<String, Map<String, List<String>>> all = parse(Files.readAllLines(file, UTF_8));
        if (args[3].equals("find"))
        {
            if (args.length != 7)
            {
                fail("Usage: find <start ip> <end ip> <netmask>", 2);
            }
            find(all, user, pwd, args[4], args[5], args[6]);
            return;
        }
        Map<String, List<String>> d = all.get(ip);
        if (d == null)
        {
            fail("Can't connect to " + ip, 1);
        }
        if (!user.equals(get(d, "user")) || !pwd.equals(get(d, "password")))
        {
            fail("Can't login to " + ip + " as " + user + ": wrong user name or password", 1);
        }
        switch (cmd)
        {
            case "ipmi sensor --full":
                // The caller skips exactly four lines before the rows.
                out("MeldaTro IPMI tool");
                out("BMC " + ip + " sensor list");
                out("Status|ID|Num|Sensor|Reading|Low NR|Low CT|High CT|High NR|");
                out("--------------------------------------------------------------");
                for (String s : all(d, "sensor"))
                {
                    out(s + "|");
                }
                break;
            case "ipmi acpi":
                out("ACPI Power Status : " + (get(d, "power").equals("off") ? "S5/G2 Soft-Off" : "S0/G0 Working"));
                break;
            case "ipmi fru":
                out("BMC " + ip + " FRU information");
                for (String[] f : FRU)
                {
                    out(f[1] + " (" + f[0] + ") = " + get(d, "fru." + f[0]));
                }
                break;
            case "ipmi lan ip":
            case "ipmi lan mac":
            case "ipmi lan gateway":
            case "ipmi lan netmask":
                out(get(d, "lan." + args[5]));
                break;
            case "ipmi ver":
                out("Firmware Revision = " + get(d, "firmware"));
                out("IPMI Version = " + get(d, "ipmi"));
                break;
            case "ipmi fan":
                out("Current Fan Speed Mode is [ " + FAN_MODES[Integer.parseInt(get(d, "fan.mode"))] + " ]");
                out("Supported Fan modes");
                for (String m : get(d, "fan.supported").trim().split("[ ,]+"))
                {
                    if (!m.isEmpty())
                    {
                        out(m + ": " + FAN_MODES[Integer.parseInt(m)]);
                    }
                }
                break;
            case "nodekey list":
                if (all(d, "nodekey").isEmpty())
                {
                    out("No Node product key activated");
                }
                for (String k : all(d, "nodekey"))
                {
                    out(k);
                }
                break;
            case "ipmi reset":
                update(ip, now -> {
                    Map<String, String> r = new LinkedHashMap<>();
                    r.put("reset.count", String.valueOf(Integer.parseInt("0" + get(now, "reset.count")) + 1));
                    r.put("reset.time", Instant.now().toString());
                    return r;
                });
                out("BMC cold reset done");
                break;
            default:
                if (args.length == 6 && cmd.startsWith("ipmi power "))
                {
                    String a = args[5].toLowerCase();
                    String state = Arrays.asList("up", "on", "cycle", "reset").contains(a) ? "on"
                        : Arrays.asList("down", "off", "softshutdown").contains(a) ? "off" : null;
                    if (state == null)
                    {
                        fail("Invalid power action " + args[5] + ": use up, on, down, off, cycle, reset or softshutdown", 2);
                    }
                    update(ip, now -> Map.of("power", state));
                    out("Power " + a + " done");
                    break;
                }
                fail("Unknown command: " + cmd, 2);
        }
        System.out.flush();
    }

    // Lists the devices in start..end (compared as numbers) whose user and password match.
    static void find(Map<String, Map<String, List<String>>> all, String user, String pwd, String start, String end, String mask)
    {
        long lo = addr(start), hi = addr(end);
        if (lo < 0 || hi < 0 || addr(mask) < 0)
        {
            fail("Invalid address range " + start + " - " + end + " / " + mask, 2);
        }
        out("Searching BMCs from " + start + " to " + end + " netmask " + mask);
        List<String> found = new ArrayList<>(all.keySet());
        found.removeIf(ip -> addr(ip) < lo || addr(ip) > hi || !user.equals(get(all.get(ip), "user")) || !pwd.equals(get(all.get(ip), "password")));
        found.sort((a, b) -> Long.compare(addr(a), addr(b)));
        for (String ip : found)
        {
            out(ip + " " + get(all.get(ip), "version"));
        }
        out(found.size() + " device(s) found");
    }

    // Sections "[address]" holding "key=value" lines; a key may repeat. Lines starting with # are comments.
    static Map<String, Map<String, List<String>>> parse(List<String> lines)
    {
        Map<String, Map<String, List<String>>> all = new LinkedHashMap<>();
        Map<String, List<String>> cur = null;
        for (String l : lines)
        {
            String t = l.trim();
            if (section(t) != null)
            {
                cur = all.computeIfAbsent(section(t), k -> new LinkedHashMap<>());
            }
            else if (cur != null && !key(t).isEmpty())
            {
                cur.computeIfAbsent(key(t), k -> new ArrayList<>()).add(t.substring(t.indexOf('=') + 1).trim());
            }
        }
        return all;
    }

    // Sets keys of one device in the data file: under a lock it rereads the file, asks change for
    // the new values given the device's current ones, writes a temporary file and renames it over
    // the data file, so concurrent runs neither lose changes nor read half a file.
    static void update(String ip, Function<Map<String, List<String>>, Map<String, String>> change) throws Exception
    {
        try (FileChannel ch = FileChannel.open(Paths.get(file + ".lock"), StandardOpenOption.CREATE, StandardOpenOption.WRITE);
             FileLock lock = ch.lock())
        {
            List<String> lines = new ArrayList<>(Files.readAllLines(file, UTF_8));
            Map<String, List<String>> now = parse(lines).get(ip);
            int start = -1, end = lines.size();
            for (int i = 0; i < lines.size() && end == lines.size(); i++)
            {
                String s = section(lines.get(i).trim());
                if (s != null && start >= 0)
                {
                    end = i;
                }
                else if (ip.equals(s))
                {
                    start = i;
                }
            }
            if (now == null)
            {
                fail("Can't connect to " + ip, 1);
            }
            for (Map.Entry<String, String> e : change.apply(now).entrySet())
            {
                String line = e.getKey() + "=" + e.getValue();
                int at = start + 1;
                while (at < end && !key(lines.get(at).trim()).equals(e.getKey()))
                {
                    at++;
                }
                if (at < end)
                {
                    lines.set(at, line);
                    continue;
                }
                while (at > start + 1 && lines.get(at - 1).trim().isEmpty())
                {
                    at--;
                }
                lines.add(at, line);
                end++;
            }
            Path tmp = Paths.get(file + ".tmp");
            Files.write(tmp, lines, UTF_8);
            Files.move(tmp, file, StandardCopyOption.REPLACE_EXISTING, StandardCopyOption.ATOMIC_MOVE);
        }
    }

    static String section(String t)
    {
        return t.startsWith("[") && t.endsWith("]") ? t.substring(1, t.length() - 1).trim() : null;
    }

    static String key(String t)
    {
        return t.startsWith("#") || t.indexOf('=') < 0 ? "" : t.substring(0, t.indexOf('=')).trim();
    }

    static List<String> all(Map<String, List<String>> d, String key)
    {
        return d.getOrDefault(key, List.of());
    }

    static String get(Map<String, List<String>> d, String key)
    {
        return all(d, key).isEmpty() ? "" : all(d, key).get(0);
    }

    // A dotted IPv4 address as a number, or -1.
    static long addr(String ip)
    {
        String[] p = ip.trim().split("\\.");
        long n = 0;
        try
        {
            for (String x : p)
            {
                int b = Integer.parseInt(x);
                if (b < 0 || b > 255 || p.length != 4)
                {
                    return -1;
                }
                n = n * 256 + b;
            }
            return n;
        }
        catch (NumberFormatException e)
        {
            return -1;
        }
    }

    static void out(String s)
    {
        System.out.println(s);
    }

    static void fail(String s, int code)
    {
        out(s);
        System.out.flush();
        System.exit(code);
    }
}
