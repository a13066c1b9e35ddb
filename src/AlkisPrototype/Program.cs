/*
 * Reads a semicolon-separated ALKIS export and looks up coordinates from an address or an address
 * from coordinates. Every line is split into fields, and the first row is dropped as a header. A
 * hardcoded sample query then runs in both directions, and one query line from the console is
 * matched the same way. Matching uses substrings, so one query can print several rows. For each
 * row the coordinate test runs before the address test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GeocodingAPI
{
    class Program
    {
        static void Main(string[] args)
        {

            // Relative path, resolved against the working directory four levels up.
            String filepath = @"../../../../ALKIS/ALKIS.csv";


            if (!File.Exists(filepath))
            {
                Console.WriteLine("File doesn't exist");
                // Waits for a key so the message stays visible before the program exits.
                Console.ReadKey();
            }
            else
            {

                //Abrufen von csv-Datensatz
                String[] lines = File.ReadAllLines(filepath);


                //Splitten der Lines nach Semikola
                String[][] lineSplit;
                var liste = new List<String[]>();

                for (int i = 0; i < lines.Length; i++)
                {
                    liste.Add(lines[i].Split(';'));
                }

                //Umwandlung in Array für Schnittstellenabgleich
                lineSplit = liste.ToArray();

                //Trennung eindeutiger Zeilenüberschrift
                var headline = liste[0];
                // An empty file leaves liste empty, so liste[0] throws before this point.
                var lineArray = liste.Skip(1).ToArray();

                Console.WriteLine("\n");
                Console.WriteLine("------------------------------------------------------------------------------------------------");
                Console.WriteLine("\n");


                //prototypische Überprüfungen
                //Musterstadt, Beispielstr. 3
                var coordVorgabe = "465508,623;5514086,394";
                // Coordinates use a comma as decimal mark, so the semicolon separates the two
                // values: "465508,623" and "5514086,394".
                String[] spacesCoord = coordVorgabe.Split(';');
                var adressVorgabe = "Musterstadt;Beispielstraße;3";
                String[] spacesAdress = adressVorgabe.Split(';');
                foreach (var item in lineArray)
                {
                    // Each data row needs at least 21 fields, since columns 10 to 20 are indexed
                    // directly.
                    if (item[19].Contains(spacesCoord[0]) && item[20].Contains(spacesCoord[1]))
                    {
                        Console.WriteLine(item[10] + " " + item[12] + " " + item[13]);

                    }
                    else if (item[10].Contains(spacesAdress[0]) && item[12].Contains(spacesAdress[1]) && item[13].Contains(spacesAdress[2]))
                    {
                        Console.WriteLine(item[19] + " " + item[20]);

                    }
                }



                //Abfrage einer Adresse oder Koordinaten
                String[] vorgabe = (Console.ReadLine() ?? "").Split(';');
                foreach (var item in lineArray)
                {
                    // With two or more fields the coordinate match is tried first, and with three
                    // or more the address match can also apply. An empty line splits into one
                    // empty field and prints nothing.
                    if (vorgabe.Length > 1 && item[19].Contains(vorgabe[0]) && item[20].Contains(vorgabe[1]))
                    {
                        Console.WriteLine(item[10] + " " + item[12] + " " + item[13]);

                    }
                    else if (vorgabe.Length > 2 && item[10].Contains(vorgabe[0]) && item[12].Contains(vorgabe[1]) && item[13].Contains(vorgabe[2]))
                    {
                        Console.WriteLine(item[19] + " " + item[20]);

                    }
                }

                // Keeps the console open until a key is pressed.
                Console.ReadKey();
            }




        }
    }
}
