/*
 * Lazily loads one shared list of Camera records from two embedded JSON resources the first time
 * Cameras is read. The getter calls Initialize on the single static instance. Initialize returns
 * early once the list is non-empty; otherwise it replaces the list with the first resource's
 * records and appends the second's. Any exception during loading is swallowed, which leaves
 * whatever had been loaded up to that point.
 */
using Telranix.SolneVo.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Telranix.SolneVo.Imaging
{
	public sealed class CameraSource
	{
		private static readonly object SyncRoot = new object();

		private static CameraSource instance = new CameraSource();

		private List<Camera> cameras = new List<Camera>();

		public static List<Camera> Cameras
		{
			get
			{
				instance.Initialize();
				return instance.cameras;
			}
		}

		private void Initialize()
		{
			lock (SyncRoot)
			{
				// A non-empty list marks loading as done, so if both resources give empty lists,
				// every later read loads them again.
				if (cameras.Count != 0)
				{
					return;
				}
			}
			try
			{
				Assembly assembly = typeof(CameraSource).Assembly;
				using (Stream stream = assembly.GetManifestResourceStream("SolneVo.Imaging.camera.db"))
				{
					using (StreamReader streamReader = new StreamReader(stream))
					{
						List<Camera> collection = JsonConvert.DeserializeObject<List<Camera>>(streamReader.ReadToEnd());
						// Assigning rather than adding drops the initial empty list; the second
						// resource is appended to this one.
						cameras = collection;
					}
				}
				using (Stream stream2 = assembly.GetManifestResourceStream("SolneVo.Imaging.camera2.db"))
				{
					using (StreamReader streamReader2 = new StreamReader(stream2))
					{
						List<Camera> collection2 = JsonConvert.DeserializeObject<List<Camera>>(streamReader2.ReadToEnd());
						cameras.AddRange(collection2);
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
