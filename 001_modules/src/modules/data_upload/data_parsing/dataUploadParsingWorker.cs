/*
 * Turns the raw bytes of successive flash sections into typed records. The worker is a singleton
 * read from a JSON list of prototype records, and it owns one byte queue that every parse state
 * shares: each section's bytes are appended to it, and records are cut from its head.
 * parseSectionData drives a chain of state objects. Each one consumes queued bytes, reports its
 * records and returns the next state, and the chain runs until a state asks for another section;
 * that state is kept for the next call. startParse must run before the first section so that an
 * initial state exists, and stopParse drops both the queue and the state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

using DORVORIA.Common;
using models.app_config;
using models.config_base;
using modules.data_upload.data_process;
using models.flash_partition_model;

using Newtonsoft.Json;

namespace modules.data_upload.data_parsing
{
	/// <summary>
	/// Only members marked JsonProperty are read from or written to the type list file, so the
	/// queue, model, dump flag and parse state are never persisted.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class dataUploadParsingWorker : JsonConfig_Base
	{
		public static readonly object syslock = new object();

		static readonly string _type_list_file_path
			= DORVORIA.Program.appBasePath+@"data_upload_parsing\data_upload_parsing_type_list.json";

		static volatile dataUploadParsingWorker _instance;

		private const ushort ItemMagic = 0xFEFE;

		/// <summary>
		/// Loaded from the type list file on the first call and reused by every later call.
		/// </summary>
		public static dataUploadParsingWorker getInstance()
		{
			if (_instance == null) {
				_instance = loadTypeList();
			}
			return _instance;
		}

		/// <summary>
		/// Prototype records. The TypeNameHandling setting stores each item's concrete type, so the
		/// list deserialises into the right subclasses; create_a_record hands out copies, never
		/// these objects.
		/// </summary>
		[JsonProperty("record_type_list", ItemTypeNameHandling=TypeNameHandling.Objects)]
		protected List<dataUploadRecordBase> _record_type_list = new List<dataUploadRecordBase>();

		/// <summary>
		/// Filled only in OnDeserializedMethod, so a worker built by the constructor alone accepts
		/// no type id.
		/// </summary>
		protected List<ushort> _record_type_id_list = new List<ushort>();

		/// <summary>
		/// Shared by all parse states through init_set_pattern. Bytes left at the end of one
		/// section stay here and join the next section's bytes.
		/// </summary>
		internal ByteQueue _parse_queue = new ByteQueue();

		internal flashPartitionModel _model;

		internal flashSectionData _current_section_data = null;

		internal readonly int _parse_header_size;

		internal bool _enable_dump = false;

		internal uploadParseStateBase _parse_state_obj;

		public dataUploadParsingWorker()
		{
			var header = new ParseHeader();
			_parse_header_size = dataUploadStreamParseSupport.getSizeOfPrimitive(header);
			_model = flashPartitionModel.getInstance();
			var appConfig = AppConfiguration.getInstance();
			if (appConfig != null) {
				_enable_dump = appConfig.enableReadAllHistoryIdDump;
			}
		}

		public void save_type_list()
		{
			write_to_file_tool<dataUploadParsingWorker>(_type_list_file_path);
		}

		public static dataUploadParsingWorker loadTypeList()
		{
			return read_from_file<dataUploadParsingWorker>(_type_list_file_path);
		}

		public List<dataUploadRecordBase> recordTypeList { get { return _record_type_list; } }

		internal static ushort itemMagic { get { return 0xFEFE; } }

		/// <summary>
		/// Json.NET calls this after the list is populated, so the id list mirrors the prototypes
		/// in file order.
		/// </summary>
		[OnDeserialized]
		internal void OnDeserializedMethod(StreamingContext context)
		{
			foreach (var tp in _record_type_list) {
				_record_type_id_list.Add(tp.typeId);
				Trace.WriteLine(string.Format("+type id {0:X}", tp.typeId));
			}
		}

		internal bool is_valid_type_id(ushort id)
		{
			return _record_type_id_list.Contains(id);
		}

		internal dataUploadRecordBase get_record_type(ushort id)
		{
			if (is_valid_type_id(id)) {
				// If two prototypes share an id, the first one in the list always wins.
				return _record_type_list.FirstOrDefault(x => (x.typeId == id));
			} else {
				return null;
			}
		}

		internal dataUploadRecordBase create_a_record(ushort id)
		{
			var tmp = get_record_type(id);
			if (tmp != null) {
				return tmp.Copy();
			} else {
				return null;
			}
		}

		internal void batch_enqueue(flashSectionData sectionData)
		{
			if (sectionData == null) {
				return;
			}
			var data = sectionData.getData();
			_parse_queue.Enqueue(data, 0, data.Length);
		}

		/// <summary>
		/// Throws when fewer than num bytes are queued, and then nothing is consumed.
		/// </summary>
		internal byte[] batch_dequeue(int num)
		{
			if (_parse_queue.Length < num) {
				throw new ArgumentException("there's no enough bytes in queue");
			}
			var result = new byte[num];
			_parse_queue.Dequeue(result, 0, num);
			return result;
		}

		protected ushort buffer_dequeue_ushort()
		{
			var buffer = batch_dequeue(2);
			var res = binaryReaderEx.readFromBytes(typeof(ushort), buffer, 0);
			return (ushort)res;
		}

		protected uint buffer_dequeue_uint()
		{
			var buffer = batch_dequeue(4);
			var res = binaryReaderEx.readFromBytes(typeof(uint), buffer, 0);
			return (uint)res;
		}

		/// <summary>
		/// Reads a header from the queue head without consuming it, so a caller can reject it and
		/// then drop a single byte to slide the search window.
		/// </summary>
		internal ParseHeader try_peek_header()
		{
			if (_parse_queue.Length < _parse_header_size) {
				throw new ArgumentException("try_peek_header fail: size not enough in queue");
			}
			var buffer = new byte[_parse_header_size];
			_parse_queue.Peek(buffer, 0, buffer.Length);
			var header = new ParseHeader();
			dataUploadStreamParseSupport.setValueOfPrimitive(header, buffer, 0);
			return header;
		}

		internal void popup_header_queue_bytes()
		{
			if (_parse_queue.Length < _parse_header_size) {
				throw new ArgumentException("popup_header_queue_bytes fail: size not enough in queue");
			}
			var buffer = new byte[_parse_header_size];
			_parse_queue.Dequeue(buffer, 0, buffer.Length);
		}

		/// <summary>
		/// A header counts as valid when its magic matches and its type id is known; its length
		/// field is not checked here.
		/// </summary>
		internal bool is_valid_header(ParseHeader header)
		{
			if (header._parse_magic != ItemMagic) {
				Trace.WriteLine(string.Format("magic is not valid {0:X}", header._parse_magic));
				return false;
			}
			if (!is_valid_type_id(header._parse_id)) {
				Trace.WriteLine(string.Format("type id is not valid {0:X}", header._parse_id));
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only when all four header fields are all ones. ParseFind drops such a header as a
		/// whole block instead of sliding through it one byte at a time.
		/// </summary>
		internal bool is_header_invalid_all_ff(ParseHeader header)
		{
			if (header._parse_dt32 != 0xFFFFFFFF) {
				return false;
			}
			if (header._parse_id != (ushort)0xFFFF) {
				return false;
			}
			if (header._parse_len != (ushort)0xFFFF) {
				return false;
			}
			if (header._parse_magic != (ushort)0xFFFF) {
				return false;
			}
			return true;
		}

		public void startParse()
		{
			_parse_queue.Clear();
			_current_section_data = null;
			_parse_state_obj = new uploadParseStateParseInit();
		}

		public void stopParse()
		{
			_parse_queue.Clear();
			_current_section_data = null;
			_parse_state_obj = null;
		}

		/// <summary>
		/// The section is passed only to the first state in the loop; later states in the same call
		/// get null and work from queued bytes. Example: ParseInit queues the section and returns
		/// ParseFind with the flag false, so ParseFind runs next with null, finds a record and
		/// hands over to StreamParse, which parses until the queue runs short, sets the flag and
		/// ends the loop. A null section only clears the queue and keeps the current state.
		/// </summary>
		public List<dataUploadRecordBase> parseSectionData(flashSectionData sectionData)
		{
			var result = new List<dataUploadRecordBase>();
			if (sectionData != null) {
				Trace.WriteLine("parseSectionData, "+sectionData.flashSortId);
			} else {
				Trace.WriteLine("parseSectionData, FlashSectionData null.");
			}
			if (sectionData != null) {
				var secData = sectionData;
				var end = true;
				do {
					_parse_state_obj.init_set_pattern(this);
					var next = _parse_state_obj.parse_process(secData);
					result.AddRange(_parse_state_obj.recordList);
					end = _parse_state_obj.needNextSectionData;
					secData = end ? sectionData : null;
					_parse_state_obj = next;
				} while (!end);
			} else {
				stop_current_stream();
			}
			Trace.WriteLine("parse stream number: "+result.Count);
			return result;
		}

		internal void stop_current_stream()
		{
			_parse_queue.Clear();
		}

		internal void continue_stream(flashSectionData sectionData)
		{
			_current_section_data = sectionData;
		}

		internal void start_a_new_stream(flashSectionData sectionData)
		{
			_parse_queue.Clear();
			if (sectionData != null) {
				_current_section_data = sectionData;
			}
		}
	}

	/// <summary>
	/// Base of the parse states. Each object handles one step and is then replaced, and the worker
	/// holds the state to run next. The record list and counters cover only that one step.
	/// </summary>
	internal abstract class uploadParseStateBase
	{
		internal dataUploadParsingWorker pattern { get; set; }

		internal dataUploadStreamParsingStateEnum _state;

		protected ByteQueue _parse_queue;

		protected bool _need_next_section_data;

		protected int _success_record_count;

		protected uint _succes_bytes_parsed;

		protected List<dataUploadRecordBase> _record_list;

		protected static int _parse_header_size;

		internal bool needNextSectionData { get { return _need_next_section_data; } }

		internal int successRecordCount { get { return _success_record_count; } }

		internal uint successBytesParsed { get { return _succes_bytes_parsed; } }

		internal List<dataUploadRecordBase> recordList { get { return _record_list; } }

		internal static int parseHeaderSize { get { return _parse_header_size; } }

		static uploadParseStateBase()
		{
			var header = new ParseHeader();
			_parse_header_size = dataUploadStreamParseSupport.getSizeOfPrimitive(header);
		}

		internal uploadParseStateBase()
		{
			_record_list = new List<dataUploadRecordBase>();
		}

		internal virtual uploadParseStateBase parse_process(flashSectionData sectionData)
		{
			return parse_process_imp(sectionData);
		}

		/// <summary>
		/// Must run before parse_process, because it binds the state to the worker's shared queue.
		/// </summary>
		internal virtual void init_set_pattern(dataUploadParsingWorker myPattern)
		{
			pattern = myPattern;
			_parse_queue = myPattern._parse_queue;
		}

		protected abstract uploadParseStateBase parse_process_imp(flashSectionData sectionData);

		protected virtual void update_state(uploadParseStateBase next)
		{
			pattern._parse_state_obj = next;
			if (next != null) {
				next.pattern = pattern;
			}
		}

		/// <summary>
		/// The body bytes are dequeued before the fields are filled, so a failed fill still
		/// consumes them and parsing resumes after that record. A record with variable-length data
		/// is filled twice: the first fill sets what updateInstanceSize needs, and the same buffer
		/// is then read again at the new size. The byte counter adds the length from the first
		/// fill.
		/// </summary>
		protected virtual dataUploadRecordBase create_data_from_validated(ushort id, int len)
		{
			var rec = pattern.create_a_record(id);
			var buffer = pattern.batch_dequeue(len);
			var expectedLength = dataUploadStreamParseSupport.setValueOfPrimitive(rec, buffer, 0);
			if (expectedLength < 0) {
				Trace.WriteLine(string.Format("UploadParseState_Base create_data_from_validated FAILED: {0:X4}, {1}",
					id, BitConverter.ToString(buffer)));
				return null;
			}
			if (rec.hasVariableLengthData) {
				rec.updateInstanceSize();
				if (dataUploadStreamParseSupport.setValueOfPrimitive(rec, buffer, 0) < 0) {
					Trace.WriteLine(string.Format("UploadParseState_Base create_data_from_validated FAILED(Var Length): {0:X4}, {1}",
						id, BitConverter.ToString(buffer)));
					return null;
				}
			}
			_succes_bytes_parsed += (uint)expectedLength;
			++_success_record_count;
			_record_list.Add(rec);
			return rec;
		}

		protected void print_current_state()
		{
			Trace.WriteLine("parse state: " + this.GetType().Name);
		}

		protected void print_error_state()
		{
			Trace.WriteLine("parse ERROR at state: " + this.GetType().Name);
		}
	}

	/// <summary>
	/// First state after startParse: clears the queue, makes the section current, queues its bytes
	/// and hands over to ParseFind without asking for more data.
	/// </summary>
	internal class uploadParseStateParseInit : uploadParseStateBase
	{
		public uploadParseStateParseInit()
		{
			_state = dataUploadStreamParsingStateEnum.start_to_parse;
		}

		protected override uploadParseStateBase parse_process_imp(flashSectionData sectionData)
		{
			pattern.start_a_new_stream(sectionData);
			pattern.batch_enqueue(sectionData);
			_need_next_section_data = false;
			return new uploadParseStateParseFind();
		}
	}

	/// <summary>
	/// Always reached with a null section from the parse loop, so it only empties the queue,
	/// discarding every queued byte. StreamParse then waits for the next section.
	/// </summary>
	internal class uploadParseStateStartNewStream : uploadParseStateBase
	{
		internal uploadParseStateStartNewStream()
		{
			_state = dataUploadStreamParsingStateEnum.new_stream_parse;
		}

		protected override uploadParseStateBase parse_process_imp(flashSectionData sectionData)
		{
			pattern.start_a_new_stream(sectionData);
			_need_next_section_data = false;
			return new uploadParseStateStreamParse();
		}
	}

	internal class uploadParseStateStreamParse : uploadParseStateBase
	{
		internal uploadParseStateStreamParse()
		{
			_state = dataUploadStreamParsingStateEnum.stream_parse;
		}

		protected override uploadParseStateBase parse_process_imp(flashSectionData sectionData)
		{
			if (sectionData != null) {
				// A section whose sort index is more than one step from the current section, or
				// that carries a different reboot id, cannot continue the stream, so leftover
				// bytes are dropped before the new bytes are queued.
				if (pattern._model.getFlashSortIndexDelta(sectionData.flashSortId, pattern._current_section_data.flashSortId) > 1) {
					// not continue
					_parse_queue.Clear();
				} else if (sectionData.rebootId != pattern._current_section_data.rebootId) {
					_parse_queue.Clear();
				}
			}
			// Taken after any drop and before queuing, so a non-zero value means bytes carried
			// over from earlier sections sit in front of the new data.
			var lengthBefore = _parse_queue.Length;
			if (sectionData != null) {
				pattern.continue_stream(sectionData);
				pattern.batch_enqueue(sectionData);
			}
			// Uses greater-than, so a queue holding exactly one header's worth of bytes waits for
			// more data.
			while (_parse_queue.Length > _parse_header_size)
			{
				var header = pattern.try_peek_header();
				Trace.WriteLine(string.Format("timestamp: {0:X}", header._parse_dt32));
				if (!pattern.is_valid_header(header)) {
					// If no record was parsed in this step and old bytes led the queue, the bad
					// header is put down to the carry-over and the whole queue is dropped.
					// Otherwise the parser falls back to ParseFind to resynchronise byte by byte.
					if (_success_record_count == 0 && lengthBefore > 0) {
						_need_next_section_data = false;
						Trace.WriteLine("NewStream");
						return new uploadParseStateStartNewStream();
					} else {
						_need_next_section_data = false;
						Trace.WriteLine("ParseFind");
						return new uploadParseStateParseFind();
					}
				}
				// Example: with a header of H bytes and _parse_len 20, the queue needs H+20 bytes.
				// With fewer, the header stays queued and this step waits for the next section.
				if (_parse_queue.Length < (uploadParseStateBase.parseHeaderSize + header._parse_len)) {
					_need_next_section_data = true;
					Trace.WriteLine("Parse");
					return new uploadParseStateStreamParse();
				}
				pattern.popup_header_queue_bytes();
				var rec = create_data_from_validated(header._parse_id, header._parse_len);
				if (rec != null) {
					rec._record_time = header._parse_dt32;
				}
			}
			_need_next_section_data = true;
			return new uploadParseStateStreamParse();
		}
	}

	/// <summary>
	/// Searches for the first reliable record after a start or a bad header. It needs a full record
	/// plus two more bytes, so a record at the very end of the queued data is accepted only once
	/// more data arrives.
	/// </summary>
	internal class uploadParseStateParseFind : uploadParseStateBase
	{
		internal uploadParseStateParseFind()
		{
			_state = dataUploadStreamParsingStateEnum.find_first_valid_record;
		}

		protected override uploadParseStateBase parse_process_imp(flashSectionData sectionData)
		{
			if (sectionData != null) {
				pattern.continue_stream(sectionData);
				pattern.batch_enqueue(sectionData);
			}
			if (_parse_queue.Length < _parse_header_size) {
				_need_next_section_data = true;
				return new uploadParseStateParseFind();
			}
			int parse_success = 0;
			while (_parse_queue.Length > _parse_header_size)
			{
				var header = pattern.try_peek_header();
				if (pattern.is_header_invalid_all_ff(header)) {
					pattern.batch_dequeue(parseHeaderSize);
					continue;
				}
				if (pattern.is_valid_header(header)) {
					// The two bytes just after the record body must also equal the item magic
					// before the match is accepted. A valid-looking header without them is treated
					// as noise and only one byte is dropped, so a real header starting inside it
					// can still be found.
					var remain_without_magic = (uploadParseStateBase.parseHeaderSize + header._parse_len);
					if (_parse_queue.Length < remain_without_magic+2) {
						_need_next_section_data = true;
						return new uploadParseStateParseFind();
					}
					var buffer = new byte [2];
					buffer[0] = _parse_queue.PeekOne(remain_without_magic);
					buffer[1] = _parse_queue.PeekOne(remain_without_magic+1);
					var res = binaryReaderEx.readFromBytes(typeof(ushort), buffer, 0);
					var reserved_magic = (ushort)res;
					if(reserved_magic != dataUploadParsingWorker.itemMagic)
					{
						pattern.batch_dequeue(1);
						continue;
					}
					pattern.popup_header_queue_bytes();
					var rec = create_data_from_validated(header._parse_id, header._parse_len);
					if (rec != null) {
						rec._record_time = header._parse_dt32;
					}
					++parse_success;
					// One confirmed record is enough; from here StreamParse reads records back to
					// back without the lookahead check.
					break;
				} else {
					pattern.batch_dequeue(1);
					continue;
				}
			}
			if (parse_success <= 0) {
				_need_next_section_data = true;
				return new uploadParseStateParseFind();
			}

			_need_next_section_data = false;
			return new uploadParseStateStreamParse();
		}
	}
}
