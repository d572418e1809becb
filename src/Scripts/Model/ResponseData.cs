/*
 * Defines responses and plain holders for data updates. ResponseData carries a string-to-string
 * map. ResponseDataInfo pairs a MasterDataZipInfo (version, URL, int size) with FileCacheInfo
 * entries keyed by string and a list of MasterDataUpdateInfo. Each MasterDataUpdateInfo groups
 * MasterDataRow key and value strings under a field name and a type name.
 */
using System.Collections.Generic;
using Melvator.Schema;
using Melvator.Struct;

namespace Melvator.Response
{
	public class ResponseData : ResponseBase
	{
		public ResponseData()
		{
		}

		public Dictionary<string, string> Data { get; set; }
	}

	public class MasterDataRow
	{
		public MasterDataRow()
		{
		}

		public string Key { get; set; }
		public string Value { get; set; }
	}

	public class MasterDataUpdateInfo
	{
		public MasterDataUpdateInfo()
		{
		}

		public string FieldName { get; set; }
		public string TypeName { get; set; }

		public List<MasterDataRow> UpdateRows { get; set; }
	}

	public class MasterDataZipInfo
	{
		public MasterDataZipInfo()
		{
		}

		public string GameDataVersion { get; set; }
		public string Url { get; set; }
		public int Size { get; set; }
	}

	public class ResponseDataInfo : ResponseBase
	{
		public ResponseDataInfo()
		{
		}

		public MasterDataZipInfo ZipInfo { get; set; }
		public Dictionary<string, FileCacheInfo> UpdateFiles { get; set; }

	    public List<MasterDataUpdateInfo> UpdateData { get; set; }
	}	
}
