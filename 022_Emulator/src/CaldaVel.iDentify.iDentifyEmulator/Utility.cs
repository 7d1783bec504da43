/*
 * Holds helpers for the emulator's sample handling. One checks whether a path resolves to this
 * machine, and two read and write the encoded list of selected samples kept in a shared
 * application-data folder. The list is written by WriteXml and read back by LoadSelectedSamples,
 * which retries while the file is busy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using CaldaVel.MiteTia.Common;
using CaldaVel.Common;

namespace CaldaVel.iDentify.iDentifyEmulator
{
	internal sealed class Utility
	{
		/// <summary>
		/// Returns false when the directory does not exist. Otherwise it resolves the host of the
		/// path's URI, for example "server" in \\server\share, and returns true if any resolved
		/// address is loopback or equals one of this machine's addresses.
		/// </summary>
		internal static bool IsPathLocal(string path)
		{
			bool local = false;

			if(Directory.Exists(path))
			{
				Uri uri = new Uri(Path.GetFullPath(path));

				IPAddress[] uriHostIPs = Dns.GetHostAddresses(uri.Host);

				IPAddress[] hostIPs = Dns.GetHostAddresses(Dns.GetHostName());

				foreach(IPAddress uriHostIP in uriHostIPs)
				{
					if(IPAddress.IsLoopback(uriHostIP))
					{
						local = true;
						break;
					}
					else
					{
						foreach(IPAddress hostIP in hostIPs)
						{
							if(uriHostIP.Equals(hostIP))
							{
								local = true;
								break;
							}
						}
					}

					if(local)
					{
						break;
					}
				}
			}

			return local;
		}


		internal static IList<IDocumentSampleHeader> LoadSelectedSamples()
		{
			IList<IDocumentSampleHeader> samples = new List<IDocumentSampleHeader>();

			string selectedSamplesFilePath = Path.Combine(AbsolutePath.GetAbsolutePath("[CommonApplicationData]\\CaldaVel\\MiteTia\\devices\\i-DentifyEmulator"), "SelectedSamples.ats");

			if(File.Exists(selectedSamplesFilePath))
			{
				// We try this 20 times, because some other thread could have made the file inaccessible
				// for us for a brief moment.
				int maxAttempts = 20;

				for(int attempts = 0; attempts < maxAttempts; ++attempts)
				{
					try
					{
						// Clearing at the start of each attempt stops samples from a failed
						// partial read from being kept twice.
						samples.Clear();

						using(FileStream fs = new FileStream(selectedSamplesFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
						{
							using(var reader = XmlReader.Create(new EnDeCoder().DecodeStream(fs)))
							{
								var xDoc = XDocument.Load(reader);

								foreach(var sampleElement in xDoc.Root.Elements("sample"))
								{
									var sample = DocumentSampleHeaderManager.Load(sampleElement.Value);

									samples.Add(sample);
								}
							}

						}

						break;
					}
					catch
					{
						// After 19 failed attempts, with 100 ms pauses of about 1.9 s in total,
						// the twentieth failure is rethrown to the caller.
						if(attempts == maxAttempts - 1)
						{
							throw;
						}
						else
						{
							System.Threading.Thread.Sleep(100);
						}
					}
				}

				
			}

			return new List<IDocumentSampleHeader>(samples.OrderBy(s => string.IsNullOrEmpty(s.SampleName) ? s.DocumentType : s.SampleName));
		}

		internal static void WriteXml(XDocument xDocument, string file) // File is known to be used from different threads
		{
			try
			{
				// The old file is removed first; if writing later fails, the catch deletes any
				// partial output, so readers find either no file or a complete one.
				File.Delete(file);

				using(MemoryStream encMemStream = new MemoryStream())
				{
					using(XmlWriter writer = XmlWriter.Create(encMemStream))
					{
						// The XmlWriter is disposed before encoding so all XML is flushed into the
						// memory stream.
						xDocument.Save(writer);
					}

					new EnDeCoder().EncodeFile(encMemStream, file);
				}
			}
			catch
			{
				File.Delete(file);
			}
		}
	}
}
