/*
 * Generates a simulated chip of 32-bit date-time stamps arranged as blocks of pages of sections,
 * sized from the shared flashPartitionModel instance, and saves or loads it as JSON. Each level's
 * init rebuilds its children with every section at uint.MaxValue. batchSetValue then walks
 * sections in block, page and section order, handing each the running seconds count, which it
 * advances by a fixed step. Stamps pass through DateTime32HexJsonConverter, so the file holds them
 * as hex text.
 */
using System;
using DORVORIA.Common;
using System.Windows.Forms;
using stringSupport;

using Newtonsoft.Json;
using models.flash_partition_model;
using models.config_base;

namespace modules.data_upload.sim_data
{
	public class DateTime32HexJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			if (objectType == typeof(UInt32))
			{
				return true;
			}
			return false;
		}
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (objectType == typeof(UInt32))
			{
				UInt32 ui32 = 0;

				var value_str = reader.Value.ToString();
				// Decimal is tried first, so "10" reads as ten. Hex text written by WriteJson,
				// such as "0x000000FF", fails that parse and is read in base 16, where Convert
				// accepts the 0x prefix.
				if (UInt32.TryParse(value_str, out ui32) == false)
				{
					ui32 = Convert.ToUInt32(value_str, 16);
				}

				return ui32;
			}
			throw new NotImplementedException();
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (value.GetType() == typeof(UInt32))
			{
				var val = string.Format("0x{0:X8}", (UInt32)value);
				Newtonsoft.Json.Linq.JToken.FromObject(val).WriteTo(writer);
				return;
			}
			throw new NotImplementedException();
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class DataUploadSimDataSection
	{
		[JsonProperty(PropertyName = "section_id")]
		internal ushort _section_id;

		[JsonConverter(typeof(DateTime32HexJsonConverter))]
		[JsonProperty(PropertyName = "date_time")]
		internal uint _date_time;

		public ushort SectionID
		{
			get
			{
				return this._section_id;
			}
		}
		public uint DateTime
		{
			get
			{
				return this._date_time;
			}
		}
		internal void init(ushort ID, flashPartitionModel flashModel)
		{
			this._section_id = ID;
			// uint.MaxValue marks a section that batchSetValue has not written since the last
			// init.
			this._date_time = uint.MaxValue;
		}
		/// <summary>
		/// Stores the running stamp, then advances it by dtStep for the next section; the 1
		/// returned lets page and block callers count sections written.
		/// </summary>
		internal ushort set_value(ref uint dtValue, ushort dtStep, flashPartitionModel flashModel)
		{
			this._date_time = dtValue;
			dtValue += dtStep;
			return 1;
		}
	}


	[JsonObject(MemberSerialization.OptIn)]
	public class DataUploadSimDataPage
	{
		[JsonProperty(PropertyName = "page_id")]
		internal ushort _page_id;

		[JsonProperty(PropertyName = "sections")]
		internal DataUploadSimDataSection[] _sections;

		public ushort PageID
		{
			get
			{
				return this._page_id;
			}
		}
		public DataUploadSimDataSection[] Sections
		{
			get
			{
				return this._sections;
			}
		}
		internal void init(ushort ID, flashPartitionModel flashModel)
		{
			this._page_id = ID;

			this._sections = new DataUploadSimDataSection[flashModel.sectionsPerPage];
			for (ushort i = 0; i < flashModel.sectionsPerPage; i++)
			{
				this._sections[i] = new DataUploadSimDataSection();
				this._sections[i].init(i, flashModel);
			}
		}
		internal ushort set_value(ref uint dtValue, ushort dtStep, flashPartitionModel flashModel)
		{
			ushort step_uint = 0;

			// set the value of every section
			foreach (var v in this._sections)
			{
				step_uint += v.set_value(ref dtValue, dtStep, flashModel);
			}

			return step_uint;
		}
	}


	[JsonObject(MemberSerialization.OptIn)]
	public class DataUploadSimDataBlock
	{
		[JsonProperty(PropertyName = "block_id")]
		internal ushort _block_id;

		[JsonProperty(PropertyName = "pages")]
		internal DataUploadSimDataPage[] _pages;

		public ushort PageID
		{
			get
			{
				return this._block_id;
			}
		}
		public DataUploadSimDataPage[] Pages
		{
			get
			{
				return this._pages;
			}
		}
		internal void init(ushort ID, flashPartitionModel flashModel)
		{
			this._block_id = ID;

			this._pages = new DataUploadSimDataPage[flashModel.pagesPerBlock];
			for (ushort i = 0; i < flashModel.pagesPerBlock; i++)
			{
				this._pages[i] = new DataUploadSimDataPage();
				this._pages[i].init(i, flashModel);
			}
		}
		internal ushort set_value(ref uint dtValue, ushort dtStep, flashPartitionModel flashModel)
		{
			ushort step_uint = 0;

			// set the value of every page
			foreach (var v in this._pages)
			{
				step_uint += v.set_value(ref dtValue, dtStep, flashModel);
			}

			return step_uint;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class DataUploadSimDataArray : JsonConfig_Base
	{
		private static readonly string _file_path = DORVORIA.Program.appBasePath + "nand_flash_dt_data_simu.json";

		/// <summary>
		/// The format string has no date or time fields, so the parsed date does not depend on the
		/// current time.
		/// </summary>
		private static readonly DateTime _start_dt = DateTime.Parse(DateTime.Now.ToString("2000-01-01 00:00:00"));
		private static readonly DateTime _test_start_dt = DateTime.Parse(DateTime.Now.ToString("2010-01-01 00:00:00"));


		private flashPartitionModel _flash_model;

		[JsonProperty(PropertyName = "blocks")]
		private DataUploadSimDataBlock[] _blocks;

		public DateTime TestStartDateTime
		{
			get
			{
				return _test_start_dt;
			}
		}

		public DataUploadSimDataArray()
		{
			this._flash_model = flashPartitionModel.getInstance();
		}

		private void init()
		{
			this._blocks = new DataUploadSimDataBlock[this._flash_model.blocksPerChip];
			for (ushort i = 0; i < this._flash_model.blocksPerChip; i++)
			{
				this._blocks[i] = new DataUploadSimDataBlock();
				this._blocks[i].init(i, this._flash_model);
			}
		}

		/// <summary>
		/// IDs outside the model's counts throw, and _blocks must first be built by init or loaded
		/// from the file.
		/// </summary>
		public UInt32 read_date_time(ushort bid, ushort pid, ushort sid)
		{
			return this._blocks[bid].Pages[pid].Sections[sid].DateTime;
		}

		/// <summary>
		/// Stamps start at the seconds from 2000-01-01 to 2010-01-01, which is 3653 days or
		/// 315619200. With stepSeconds 60 the first three sections get 315619200, 315619260 and
		/// 315619320. A fillNum of 0 saves a chip with nothing written.
		/// </summary>
		public void batchSetValue(ushort stepSeconds, uint fillNum)
		{
			this.init();

			var ts = _test_start_dt.Subtract(_start_dt);
			uint dt_value = (uint)ts.TotalSeconds;

			ushort bid = 0;
			ushort pid = 0;
			ushort sid = 0;
			int num = 0;

			// set value
			bid = 0;
			while (num < fillNum)
			{
				ushort next_bid = (ushort)(bid + 1);
				if (next_bid >= this._flash_model.blocksPerChip)
				{
					next_bid = 0;
				}
				// Clearing the block after the one being filled keeps an unwritten block ahead of
				// the data. With 4 blocks, filling block 3 clears block 0, and after the wrap
				// filling block 0 clears block 1, so at most three blocks hold stamps.
				this._blocks[next_bid].init(next_bid, this._flash_model);

				pid = 0;
				while (pid < this._flash_model.pagesPerBlock)
				{
					if (num >= fillNum)
					{
						break;
					}
					sid = 0;
					while (sid < this._flash_model.sectionsPerPage)
					{
						if (num >= fillNum)
						{
							break;
						}

						this._blocks[bid].Pages[pid].Sections[sid].set_value(ref dt_value, stepSeconds, this._flash_model);
						num++;

						if (num >= fillNum)
						{
							break;
						}

						++sid;
					}

					++pid;
					if (num >= fillNum)
					{
						break;
					}
				}

				if (num >= fillNum)
				{
					break;
				}
				// Wraps to block 0 after the last block, so a fillNum larger than the chip
				// overwrites earlier blocks with later stamps.
				bid = (ushort)((bid + 1) % this._flash_model.blocksPerChip);
				continue;
			}

			// save the data to file
			this.write_to_file_tool<DataUploadSimDataArray>(_file_path);
		}

		public void writeToFile()
		{
			// init resets every section first, so this always saves a chip with no stamps written.
			this.init();

			// save the data to file
			this.write_to_file_tool<DataUploadSimDataArray>(_file_path);
		}

		public static DataUploadSimDataArray loadFromFile()
		{
			return read_from_file<DataUploadSimDataArray>(_file_path);
		}
	}

}
