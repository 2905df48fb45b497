/*
 * Stand-in for the weather web service the app calls (feed/weather.ashx): a small HTTP server on
 * 127.0.0.1 that answers with the current condition of the reading nearest to the asked position
 * ("q=LAT,LON") among those of the data file it is started with. The phone reaches it as its HTTP
 * proxy (http_proxy=http://127.0.0.1:PORT), so requests come with the service's full address.
 * Data file: one reading a line, "latitude,longitude,weatherCode,temp_C"; '#' starts a comment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace WeatherService
{
    /// <summary>
    /// WeatherServer accepts connections on a background loop that hands each client to its own
    /// task; Serve reads the request line, skips headers up to the blank line, and answers once
    /// before closing the connection. A request gets 404 with body {} unless its target contains
    /// /feed/weather.ashx, carries a parsable q=LAT,LON, and the server has readings. Answer picks
    /// the reading with the least squared distance in degrees, the first on ties, and gives temp_F
    /// rounded from temp_C, so 21 °C becomes 70. Stop ends the accept loop by making
    /// AcceptTcpClientAsync fail.
    /// </summary>
    public class Reading
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public int WeatherCode { get; set; }
        public int TemperatureC { get; set; }
    }

    public class WeatherServer
    {
        private readonly List<Reading> _readings;
        private readonly TcpListener _listener;

        public WeatherServer(IEnumerable<Reading> readings, int port)
        {
            _readings = readings.ToList();
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public static List<Reading> ReadData(string path)
        {
            return File.ReadAllLines(path)
                .Select(l => l.Split('#')[0].Trim())
                .Where(l => l.Length > 0)
                .Select(l => l.Split(','))
                .Select(p => new Reading
                {
                    Latitude = double.Parse(p[0], CultureInfo.InvariantCulture),
                    Longitude = double.Parse(p[1], CultureInfo.InvariantCulture),
                    WeatherCode = int.Parse(p[2], CultureInfo.InvariantCulture),
                    TemperatureC = int.Parse(p[3], CultureInfo.InvariantCulture)
                })
                .ToList();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = reader.ReadLine() ?? string.Empty;
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                var parts = requestLine.Split(' ');
                var target = parts.Length > 1 ? parts[1] : "/";
                var status = "200 OK";
                string body;
                var position = PositionAsked(target);
                if (!target.Contains("/feed/weather.ashx") || position == null || _readings.Count == 0)
                {
                    status = "404 Not Found";
                    body = "{}";
                }
                else
                {
                    body = Answer(position.Item1, position.Item2);
                }
                var bytes = Encoding.UTF8.GetBytes(body);
                var header = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Type: application/json\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n", status, bytes.Length));
                stream.Write(header, 0, header.Length);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        private static Tuple<double, double> PositionAsked(string target)
        {
            var query = target.IndexOf('?');
            if (query < 0) return null;
            foreach (var pair in target.Substring(query + 1).Split('&'))
            {
                if (!pair.StartsWith("q=")) continue;
                var values = Uri.UnescapeDataString(pair.Substring(2)).Split(',');
                double latitude, longitude;
                if (values.Length == 2
                    && double.TryParse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture, out latitude)
                    && double.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out longitude))
                {
                    return Tuple.Create(latitude, longitude);
                }
            }
            return null;
        }

        /// <summary>The current condition of the nearest reading, temp_F worked out from temp_C.</summary>
        public string Answer(double latitude, double longitude)
        {
            var nearest = _readings.OrderBy(r => Math.Pow(r.Latitude - latitude, 2) + Math.Pow(r.Longitude - longitude, 2)).First();
            var fahrenheit = (int)Math.Round(nearest.TemperatureC * 9 / 5.0 + 32);
            return string.Format(CultureInfo.InvariantCulture,
                "{{\"data\":{{\"current_condition\":[{{\"weatherCode\":\"{0}\",\"temp_C\":\"{1}\",\"temp_F\":\"{2}\"}}]}}}}",
                nearest.WeatherCode, nearest.TemperatureC, fahrenheit);
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: WeatherService DATAFILE [PORT]");
                return 2;
            }
            var port = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 8080;
            var server = new WeatherServer(WeatherServer.ReadData(args[0]), port);
            server.Start();
            Console.WriteLine("Weather service on http://127.0.0.1:{0}/ (Enter stops it)", server.Port);
            Console.ReadLine();
            server.Stop();
            return 0;
        }
    }
}
