/*
 * Covers the data layer and the component framework. It loads XML records through the data
 * service, writes them back and reloads them under another culture. It also builds an XSD schema
 * from record types, writes stub samples, and exercises Registry waiters, attribute-driven field
 * resolution and Factory aggregation of parts. ShowData adds field kinds that the game records
 * lack, and the static constructor prepares its metadata before any test uses it. Write()
 * serialises records under a Data root so that load and write results can be compared as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using Data;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkAndDataTests : GameTest
{
	/// <summary>
	/// A record of the data tools' own kind, with the field kinds no game record has (enum, TimeSpan, Color?).
	/// </summary>
	[Factory]
	public class ShowData : DataObject
	{
		public enum Kind { Day, Night }

		[DataField] public Kind Time;
		[DataField] public Kind[] Times;
		[DataField] public TimeSpan Duration;
		[DataField] public Color? Light;
		/// <summary>
		/// A reference field: written and read as the referenced record's id, as in
		/// &lt;Slot&gt;Slots/Upper&lt;/Slot&gt;.
		/// </summary>
		[DataField(Ref = true)] public SlotData Slot;
		/// <summary>
		/// Left out of the schema, so a Note element fails validation, while the stub writer still
		/// writes one.
		/// </summary>
		[DataField, SkipSchema] public string Note;
	}

	public class ResolverProbe : Service
	{
		/// <summary>
		/// Filled from the probe's own object.
		/// </summary>
		[FromThis] public Image Image;
		/// <summary>
		/// Collects the Buttons below the probe, A and C in child order.
		/// </summary>
		[FromChildren] public Button[] Buttons;
		/// <summary>
		/// A single Text found at any depth, here under B.
		/// </summary>
		[FromChildren] public Text Label;
		/// <summary>
		/// Filled by the registry, possibly later, when an IDataService registers.
		/// </summary>
		[FromRegistry] public IDataService Data;
	}

	static FrameworkAndDataTests()
	{
		// Runs before the class is first used, so ShowData is known to the data tools in every
		// test.
		System.Meta.MetaService.PrepareType(typeof(ShowData));
	}

	/// <summary>
	/// Eight records load. The second C1 is rejected and Unknown has no factory. F refers to C2, C1
	/// and sprite S before they are declared, so references resolve after the whole document is
	/// read.
	/// </summary>
	const string Xml = @"<Data>
	<FigureData><Id>F</Id><IsStudio>true</IsStudio>
		<DefaultClothes><ClothesData>C2</ClothesData><ClothesData>C1</ClothesData></DefaultClothes>
		<EyeInfoData><Id>E</Id><HalfClosed><Id>H</Id><Offset>1.5 -2</Offset><Size>3 4</Size><Sprite>S</Sprite></HalfClosed></EyeInfoData>
	</FigureData>
	<ClothesData><Id>C1</Id><UseSlot>Slot</UseSlot><SlotIndex>7</SlotIndex><Figure>F</Figure><Tags><String>a</String><String>b</String></Tags></ClothesData>
	<ClothesData><Id>C1</Id><SlotIndex>8</SlotIndex></ClothesData>
	<ClothesData><Id>C2</Id></ClothesData>
	<Unknown><Id>U</Id></Unknown>
	<SpriteData><Id>S</Id><Atlas>Atlas</Atlas><Rect>0 0.5 64 32</Rect></SpriteData>
	<SlotData><Id>Slot</Id><IsColorable>true</IsColorable></SlotData>
	<ClothesMetastyleData><Id>Metastyle:top_[Sprite]</Id></ClothesMetastyleData>
	<ProductsData><Id>P</Id><InApps><InAppData><ProductId>gems</ProductId><CrystalAmount>10</CrystalAmount></InAppData></InApps></ProductsData>
	<PriceData><Id>Prices</Id><WardrobeLookPrice><Int32>1</Int32><Int32>2</Int32></WardrobeLookPrice></PriceData>
</Data>";

	/// <summary>
	/// Each record becomes an element named after its type under a single Data root. The writer
	/// defaults to XmlDataWriter.
	/// </summary>
	static string Write(IEnumerable<object> records, Type writer = null)
	{
		var doc = new XmlDocument();
		var root = XmlUtility.CreateElement(doc, "Data");
		foreach (var record in records)
			XmlDataWriter.WriteData(record, XmlUtility.CreateElement(root, record.GetType().Name), writer ?? typeof(XmlDataWriter));
		return doc.OuterXml;
	}

	[Fact]
	public void SceneLoadsTheGameData()
	{
		Scene.Data();
		var data = Registry.GetService<IDataService>();
		IDataService loaded = null;
		data.Loaded += x => loaded = x;
		// Data stays empty until the first step loads it.
		Assert.Empty(data.Data);
		EngineLoop.Step();

		Assert.Same(data, loaded);
		Assert.NotNull(data.GetData<SlotData>("Slots/Upper"));
		Assert.NotNull(data.GetData<SlotData>("Slots/Bottom"));
		var eyes = data.GetData<FigureData>("Figures/Figure58").EyeInfoData;
		Assert.NotNull(eyes.HalfClosed.Sprite);
		Assert.NotNull(eyes.FullClosed.Sprite);
		var collections = data.GetData<CollectionData>().ToList();
		Assert.All(collections.Single(x => x.IsAtelier).Clothes, x => Assert.Contains("atelier", x.Id));
		var clothes = collections.Single(x => x.IsStudio).Clothes.Concat(collections.Single(x => x.IsAtelier).Clothes).ToList();
		Assert.True(clothes.Count >= 4);
		Assert.All(clothes, x =>
		{
			Assert.NotNull(x.UseSlot);
			Assert.NotNull(x.Preview.Sprite);
			Assert.NotEmpty(x.Tags);
			Assert.All(x.Metaslots, m => Assert.All(m.Metastyles, s => Assert.NotNull(s.SpriteInfo.Sprite)));
		});
		// Anything logged beyond plain Log lines fails the load.
		Assert.DoesNotContain(Log, x => !x.StartsWith("Log:"));
	}

	[Fact]
	public void LoadReadsEveryFieldKindAndSkipsBadElements()
	{
		var data = Scene.Data();
		var loads = 0;
		data.Loaded += x => loads++;
		data.Load(Xml);

		Assert.Equal(1, loads);
		Assert.Equal(8, data.Data.Count());
		Assert.Contains("Error: Data 'C1 already exist", Log);
		Assert.Contains("Warning: Factory Unknown not found", Log);
		var c1 = data.GetData<ClothesData>("C1");
		var figure = data.GetData<FigureData>("F");
		// The first C1 wins: SlotIndex stays 7, not 8.
		Assert.Equal(7, c1.SlotIndex);
		Assert.Equal(new[] { "a", "b" }, c1.Tags);
		Assert.Empty(data.GetData<ClothesData>("C2").Tags);
		Assert.Same(figure, c1.Figure);
		Assert.True(c1.UseSlot.IsColorable);
		Assert.True(figure.IsStudio);
		// Default clothes keep their document order, C2 then C1.
		Assert.Equal(new[] { data.GetData<ClothesData>("C2"), c1 }, figure.DefaultClothes);
		var half = figure.EyeInfoData.HalfClosed;
		// Vectors and rects are space-separated numbers: "1.5 -2" and "0 0.5 64 32".
		Assert.Equal(new Vector2(1.5f, -2), half.Offset);
		Assert.Equal(new Rect(0, 0.5f, 64, 32), half.Sprite.Rect);
		Assert.Equal(10, data.GetData<ProductsData>("P").InApps[0].CrystalAmount);
		Assert.Equal(new[] { 1, 2 }, data.GetData<PriceData>("Prices").WardrobeLookPrice);

		// The metastyle id "Metastyle:top_[Sprite]" is also found under the key "Sprite:top".
		Assert.Equal("Metastyle:top_[Sprite]", data.GetData<ClothesMetastyleData>("Sprite:top").Id);
		// A bracketed colour suffix on an id still resolves to the base record.
		Assert.Same(c1, data.GetData<ClothesData>("C1_[Color:1-0-0-1]"));
		Assert.Null(data.GetData("None"));
		Assert.Contains("Warning: Can't find data with id: None", Log);
	}

	[Fact]
	public void WrittenDataReadsBackToTheSameValuesOnAnyDevice()
	{
		var data = Scene.Data();
		EngineLoop.Step();
		var show = new ShowData { Time = ShowData.Kind.Night, Times = new[] { ShowData.Kind.Night, ShowData.Kind.Day },
			Duration = TimeSpan.FromSeconds(1.5), Light = new Color(1, 0.5f, 0, 1), Slot = data.GetData<SlotData>("Slots/Upper") };
		// Id is set through DataUtility rather than an initializer.
		DataUtility.SetField(show, "Id", "Shows/1");
		var records = data.Data.Concat(new[] { show }).ToList();
		var xml = Write(records);
		var culture = CultureInfo.CurrentCulture;
		// German formatting uses a comma as the decimal point, so equal text after reload shows
		// that numbers are written and read independent of culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			data.Load(xml);
			// Reloading replaces the records, and writing them again must give the same text.
			Assert.Equal(xml, Write(data.Data));
			Utils.LitJsonExtensions.RegisterEveryThing();
			var vectors = new[] { new Vector2(1.5f, -2), new Vector2(3, 4) };
			// The JSON mapping of vectors must also round-trip under this culture.
			Assert.Equal(vectors, LitJson.JsonMapper.ToObject<Vector2[]>(LitJson.JsonMapper.ToJson(vectors)));
		}
		finally
		{
			// Restored even on failure, so later tests run under the original culture.
			CultureInfo.CurrentCulture = culture;
		}
		Assert.Equal(records.Count, data.Data.Count());
		// Every record is a fresh instance after the reload.
		Assert.All(records, x => Assert.NotSame(x, data.GetData(x.Id)));
		var read = data.GetData<ShowData>("Shows/1");
		Assert.Equal(TimeSpan.FromSeconds(1.5), read.Duration);
		Assert.Equal(new Color(1, 0.5f, 0, 1), read.Light);
	}

	[Fact]
	public void SchemaDescribesRecordTypes()
	{
		var schema = new XmlSchema();
		Assert.True(XsdPacketWriter.RegisterComplexType(typeof(ShowData), schema));
		// A second registration of the same type reports false.
		Assert.False(XsdPacketWriter.RegisterComplexType(typeof(ShowData), schema));
		XsdPacketWriter.RegisterElementType(typeof(ShowData), schema);
		foreach (var type in Factory.Types.Where(x => typeof(DataObject).IsAssignableFrom(x)))
			XsdPacketWriter.RegisterComplexType(type, schema);
		var set = new XmlSchemaSet();
		set.Add(schema);
		set.Compile();

		// Counts validation events while reading the whole text. 0 means the element fits the
		// schema.
		Func<string, int> errors = xml =>
		{
			var count = 0;
			var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = set };
			settings.ValidationEventHandler += (s, e) => count++;
			using (var reader = XmlReader.Create(new StringReader(xml), settings))
				while (reader.Read()) { }
			return count;
		};
		const string valid = "<ShowData><Id>Shows/1</Id><Time>Night</Time><Times><Kind>Day</Kind><Kind>Night</Kind></Times>"
			+ "<Duration>1.5</Duration><Light>1-0.5-0-1</Light><Slot>Slots/Upper</Slot></ShowData>";
		Assert.Equal(0, errors(valid));
		// "Noon" is not a Kind value.
		Assert.Equal(1, errors(valid.Replace("<Time>Night", "<Time>Noon")));
		Assert.Equal(1, errors(valid.Replace("</Slot>", "</Slot><Note>x</Note>")));
		// Only skip notices from the schema writer may be logged.
		Assert.DoesNotContain(Log, x => !x.StartsWith("Log: Skip "));
	}

	[Fact]
	public void StubWriterWritesASampleOfEveryRecordType()
	{
		// Every factory type with at least one data field gets a sample.
		var types = Factory.Types.Where(x => x.GetFields().Any(f => f.IsDefined(typeof(DataFieldAttribute), false)));
		var doc = new XmlDocument();
		doc.LoadXml(Write(types.Select(x => Factory.Create(x)), typeof(XmlStubWritter)));

		// Stub values: the first enum value, a one-element array, empty Duration, Light and Slot,
		// and "StringValue" for strings, with the inherited Id last.
		Assert.Equal("<ShowData><Time>Day</Time><Times><Kind>Day</Kind></Times><Duration /><Light /><Slot></Slot>"
			+ "<Note>StringValue</Note><Id>StringValue</Id></ShowData>", doc.DocumentElement["ShowData"].OuterXml);
		var references = new Dictionary<string, DataObject>();
		// The samples read back through the normal reader, sharing one reference table.
		var clothes = (ClothesData)XmlDataReader.ReadObject(doc.DocumentElement["ClothesData"], typeof(ClothesData), references);
		// The stub integer is 42, and floats are 42.5 with a negated copy for the second vector
		// component.
		Assert.Equal(42, clothes.SlotIndex);
		Assert.Equal(new[] { "StringValue" }, clothes.Tags);
		var figure = (FigureData)XmlDataReader.ReadObject(doc.DocumentElement["FigureData"], typeof(FigureData), references);
		Assert.Equal(new Vector2(42.5f, -42.5f), figure.EyeInfoData.HalfClosed.Offset);
	}

	[Fact]
	public void RegistryServicesAndResolverJoinTheScene()
	{
		// A waiter fires once, at the registration; Unregister drops the service and its waiters.
		object waited = null;
		Registry.WaitComponent<ShowData>(x => waited = x);
		var show = new ShowData();
		Registry.Register(show);
		Assert.Same(show, waited);
		// The service is already registered, so this waiter runs at once and sets null.
		Registry.WaitComponent<ShowData>(x => waited = null);
		Assert.Null(waited);
		Registry.Unregister(typeof(ShowData));
		Registry.WaitComponent<ShowData>(x => waited = x);
		// The second Unregister drops the pending waiter, so the next Register calls no one.
		Registry.Unregister(typeof(ShowData));
		Registry.Register(show);
		Assert.Null(waited);
		Registry.Unregister(typeof(ShowData));

		// The probe resolves on Awake; its registry field is filled when the data service registers later.
		var go = Prefab.Object("Probe");
		Prefab.Add<Image>(go);
		Prefab.Add<Button>("A", go.transform);
		Prefab.Add<Text>("Label", Prefab.Object("B", go.transform).transform);
		Prefab.Add<Button>("C", go.transform);
		// Adding the probe runs Awake, which resolves its fields.
		var probe = Prefab.Add<ResolverProbe>(go);
		Assert.Same(go.GetComponent<Image>(), probe.Image);
		Assert.Equal(new[] { "A", "C" }, probe.Buttons.Select(x => x.name));
		Assert.Equal("Label", probe.Label.name);
		Assert.Null(probe.Data);

		var data = Scene.Data();
		// Registering the data service fills the probe's field that was waiting on it.
		Assert.Same(data, probe.Data);
		Assert.Same(data, Registry.GetService<IDataService>());
		UnityEngine.Object.Destroy(data.gameObject);
		// After a step, the destroyed service is gone from the registry.
		EngineLoop.Step();
		Assert.Null(Registry.GetService<IDataService>());
	}

	[Fact]
	public void FactoryJoinsAggregatedParts()
	{
		var clothes = (ClothesEntity)Factory.Create("ClothesEntity");
		var entity = clothes.GetComponent<IEntity>();
		Assert.IsType<Entity>(entity);
		Assert.Same(clothes, entity.GetComponent<ClothesEntity>());
		// A ClothesEntity comes joined with three parts.
		Assert.Equal(3, entity.GetComponents<Part>().Length);
		var data = new ClothesData();
		entity.GetComponent<DataBindable>().Data = data;
		// Data set through the DataBindable part is seen by ClothesEntity, so both work on one
		// binding.
		Assert.Same(data, clothes.Data);

		var other = Factory.Create<DataBindable>();
		other.Aggregate(clothes);
		// Joining from both sides adds the part once: four parts, with two DataBindables.
		clothes.Aggregate(other);
		Assert.Equal(4, other.GetComponents<Part>().Length);
		Assert.Equal(2, clothes.GetComponents(typeof(DataBindable)).Length);
		Assert.Same(clothes, other.GetComponent(typeof(ClothesEntity)));

		// Two threads joining the same two parts from opposite sides both finish.
		var pairs = Enumerable.Range(0, 20000).Select(_ => new[] { Factory.Create<DataBindable>(), Factory.Create<DataBindable>() }).ToArray();
		// Each pair's two opposite Aggregate calls start together.
		var start = new System.Threading.Barrier(2);
		var threads = new[] { 0, 1 }.Select(side => new System.Threading.Thread(() =>
		{
			foreach (var pair in pairs)
			{
				start.SignalAndWait();
				pair[side].Aggregate(pair[1 - side]);
			}
		}) { IsBackground = true }).ToArray();
		Array.ForEach(threads, t => t.Start());
		// The 20 s limit turns a stuck join into a test failure.
		Assert.All(threads, t => Assert.True(t.Join(TimeSpan.FromSeconds(20))));
	}
}
