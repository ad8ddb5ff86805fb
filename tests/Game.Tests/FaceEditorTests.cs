/*
 * Drives the face editor screen, the face code and the figure's eye animation through the shared
 * test scene. Studio() starts the scene, takes the look item manager and runs to the studio.
 * Editor() builds on it by adding the editor screen with a FaceEditor and four tool buttons.
 * Enter() stores a face code and eye colour in the current look before switching to that screen.
 * AssertFace() then checks the built face against the item lists. The fields are filled by
 * Studio() or Editor(), so each test calls one of them first. The last tests use SaveFace and
 * FaceFactory directly and the open/close eye behaviours without the editor.
 */
using System;
using System.Linq;
using Data;
using LanneLin;
using Model;
using Services;
using UniRx;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The face editor, its tools, the face code and the figure's blinking eyes.
/// </summary>
public class FaceEditorTests : GameTest
{
	/// <summary>
	/// The eye colour tool cycles through these three in this order. Three clicks bring the tint
	/// back to Red, so the palette wraps.
	/// </summary>
	static readonly Color Red = new Color(1, 0, 0, 1), Green = new Color(0, 1, 0, 1), Blue = new Color(0, 0, 1, 1);

	/// <summary>
	/// Lists of noses, eyebrows, eyes, lips and face variants that face codes index into. The
	/// round-trip test replaces it with a fresh Scene.Faces().
	/// </summary>
	ItemManager faces;
	LookCreationService lookCreation;
	LookEntity look;
	UIState screen;
	FaceEditor editor;
	/// <summary>
	/// Tool buttons made by Editor(); Click() on them runs the tool method hooked in Tool().
	/// </summary>
	GameObject nextNose, nextEyes, eyeColour, bodyColour;

	/// <summary>
	/// The shared scene run to the studio.
	/// </summary>
	void Studio()
	{
		// The scene must be started before the registry can hand out the look creation service.
		Scene.Start();
		lookCreation = Registry.GetService<LookCreationService>();
		faces = lookCreation.ItemManager;
		Scene.RunToStudio();
		// Fails early if the run stopped on another screen, since every later step assumes the
		// studio.
		Assert.Same(Scene.Studio, Scene.UI.CurrentState);
		// The look is taken only after the studio is reached, and Enter() and the store tests
		// write into it.
		look = Registry.GetService<CurrentLookService>().CurrentWardrobeLook;
	}

	/// <summary>
	/// The face editor screen under the UI, as the scene holds it: the editor with its face root and a
	/// button per tool, each button calling its tool as the inspector hooks it.
	/// </summary>
	void Editor()
	{
		Studio();
		screen = Scene.Screen("FaceEditor", Scene.UI.transform);
		// The editor's faceRoot is a child of the screen, so the face it builds sits two levels
		// under the screen (checked in the first test).
		editor = Prefab.Add<FaceEditor>(screen.gameObject, "faceRoot", Prefab.Object("FaceRoot", screen.transform).transform);
		// Field names are given as each component declares them, which is why one tool uses
		// "FaceEditor" and another "faceEditor".
		nextNose = Tool<ChangePart>("NextNose", t => t.Toggle, "TargetFacePart", FaceParts.Nose, "FaceEditor", editor);
		nextEyes = Tool<ChangePart>("NextEyes", t => t.Toggle, "TargetFacePart", FaceParts.Eyes, "FaceEditor", editor);
		eyeColour = Tool<ChangePartColor>("EyeColour", t => t.Replace, "faceEditor", editor, "slot", FaceParts.Eyes, "Colors", new[] { Red, Green, Blue });
		bodyColour = Tool<ChangeBodyColor>("BodyColour", t => t.Replace, "faceEditor", editor);
	}

	/// <summary>
	/// Adds T with the given field name/value pairs to a new object under the screen. A Button's
	/// onClick then calls the method that click picks from that component. The screen must already
	/// exist.
	/// </summary>
	GameObject Tool<T>(string name, Func<T, UnityAction> click, params object[] fields) where T : Component
	{
		var go = Prefab.Object(name, screen.transform);
		go.AddComponent<Button>().onClick.AddListener(click(Prefab.Add<T>(go, fields)));
		return go;
	}

	/// <summary>
	/// Enters the editor with the given face code and eye colour stored in the current look.
	/// </summary>
	void Enter(string code, Color? eyeColour = null)
	{
		// Code and colour are written before GoToState so the editor reads them on entry. A null
		// code gives the default face.
		look.LookInfo.Face = code;
		look.LookInfo.EyeColor = eyeColour;
		screen.GoToState();
		// Half a second lets the screen finish entering and build its face.
		EngineLoop.RunSeconds(0.5f);
	}

	static void Click(GameObject button)
	{
		// The test stops here if the click is reported as not handled.
		Assert.True(ExecuteEvents.Click(button));
	}

	static Color EyeTint(Face face)
	{
		// The tint is read from the eyes' first child Image, which is what is drawn, not from the
		// Eyes.Color value.
		return face.Eyes.transform.GetChild(0).GetComponent<Image>().color;
	}

	/// <summary>
	/// After a frame (old parts gone), the face draws the variant's base and the given nose, eyebrows,
	/// eyes and lips items (the face code's order) in that variant, the parts in their draw order.
	/// </summary>
	void AssertFace(Face face, int variant, bool full, params int[] parts)
	{
		// One frame first, so parts replaced by the last change have been destroyed and no longer
		// show up under Root.
		EngineLoop.Step();
		// Code order is nose, eyebrows, eyes, lips, and parts[i] indexes the list at the same
		// position. For example, parts 1,2,0,1 with variant 2 means nose item 1, eyebrows item 2,
		// eyes item 0 and lips item 1, each showing its Items[2] sprite.
		var lists = new[] { faces.Nose, faces.Eyebrows, faces.Eyes, faces.Lips };
		var shown = new[] { face.Nose, face.Eyebrows, face.Eyes, face.Lips };
		Assert.Equal(variant, face.ItemIndex);
		// A full face uses the variant's Face sprite; the studio figure uses its Figure sprite.
		Assert.Same((full ? faces.Face[variant].Face : faces.Face[variant].Figure).SpriteInfo.Sprite, face.Root.GetComponent<Image>().sprite);
		for (var i = 0; i < 4; i++)
		{
			Assert.Same(lists[i][parts[i]], shown[i].item);
			Assert.Same(lists[i][parts[i]].Items[variant].SpriteInfo.Sprite, shown[i].transform.GetComponent<Image>().sprite);
		}
		// Draw order under Root is eyebrows, nose, lips, eyes, which differs from the code order.
		Assert.Equal(new[] { face.Eyebrows.transform, face.Nose.transform, face.Lips.transform, face.Eyes.transform }, face.Root.Cast<Transform>());
	}

	[Fact]
	public void OpeningShowsTheStoredFaceWithItsEyeColourOrTheDefaultFace()
	{
		Editor();
		Enter(null);
		var face = editor.Face;
		Assert.Same(screen.transform, face.transform.parent.parent);
		Assert.True(face.IsFace);
		// No stored code gives variant 0 with every part 0 and no eye colour.
		AssertFace(face, 0, true, 0, 0, 0, 0);
		Assert.Null(face.Eyes.Color);

		Scene.Studio.GoToState();
		// Five numbers after a leading space: nose 1, eyebrows 2, eyes 0, lips 1, then variant 2.
		Enter(" 1 2 0 1 2", Blue);
		Assert.NotSame(face, editor.Face);
		// Re-entering the screen builds a new face and destroys the old one, which Unity's bool
		// conversion reports as false.
		Assert.False(face);
		AssertFace(editor.Face, 2, true, 1, 2, 0, 1);
		Assert.Equal(Blue, EyeTint(editor.Face));

		// Codes Deserialize rejects, a bad token or a part past its list: the default face, and the log says why.
		foreach (var code in new[] { " 1 x 0 1 2", " 1 0 3 0 2" })
		{
			Scene.Studio.GoToState();
			Enter(code);
			AssertFace(editor.Face, 0, true, 0, 0, 0, 0);
		}
		// One warning per rejected code, and neither one throws.
		Assert.Equal(2, Log.Count(l => l == "Warning: Incorrect data for deserialization"));
		Assert.DoesNotContain(Log, l => l.StartsWith("Exception:") || l.StartsWith("Error:"));
	}

	[Fact]
	public void ChangingAPartPutsTheNextItemOfItsListOnTheFace()
	{
		Editor();
		// Nose 1, eyebrows 0, eyes 2, lips 0, variant 1.
		Enter(" 1 0 2 0 1");
		var face = editor.Face;
		Click(nextNose);
		AssertFace(face, 1, true, 2, 0, 2, 0);
		Click(nextNose);
		// The nose goes from 2 back to 0, so the tool wraps past the end of the nose list. It
		// changes the part on the same face object.
		AssertFace(face, 1, true, 0, 0, 2, 0);
		Assert.Same(face, editor.Face);
	}

	[Fact]
	public void ChangingAPartsColourTintsItWithTheNextColourKeptWhenTheEyesChange()
	{
		Editor();
		Enter(" 0 0 0 0 0");
		// With no stored eye colour, the first click gives Green.
		Click(eyeColour);
		Assert.Equal(Green, EyeTint(editor.Face));
		Click(eyeColour);
		Click(eyeColour);
		Assert.Equal(Red, EyeTint(editor.Face));
		Assert.Equal(Red, editor.Face.Eyes.Color);

		Click(nextEyes);
		// Only the eyes item moves, from 0 to 1, and the new eyes part takes on the chosen tint.
		AssertFace(editor.Face, 0, true, 0, 0, 1, 0);
		Assert.Equal(Red, EyeTint(editor.Face));
		Assert.Equal(Red, editor.Face.Eyes.Color);
	}

	[Fact]
	public void ChangingTheBodyColourRebuildsTheFaceInTheNextVariantWithTheSameParts()
	{
		Editor();
		Enter(" 1 0 2 1 0", Blue);
		var face = editor.Face;
		// Starting from variant 0, the body colour tool steps 1, 2 and then wraps to 0.
		foreach (var variant in new[] { 1, 2, 0 })
		{
			Click(bodyColour);
			// The face is rebuilt in place with its parts and eye tint kept.
			Assert.Same(face, editor.Face);
			Assert.Same(faces.Face[variant], face.Item);
			AssertFace(face, variant, true, 1, 0, 2, 1);
			Assert.Equal(Blue, EyeTint(face));
		}
		Assert.DoesNotContain(Log, l => l.StartsWith("Exception:"));
	}

	[Fact]
	public void LeavingTheEditorKeepsTheFaceInTheLookTheStudioDrawsAndTheStoredLook()
	{
		Editor();
		Enter(" 1 0 2 0 0");
		Click(nextNose);
		Click(eyeColour);
		Click(bodyColour);
		Scene.Studio.GoToState();
		// Leaving writes back nose 2 (after one click from 1), eyes 2, lips 0 and variant 1 (after
		// the body click).
		Assert.Equal(" 2 0 2 0 1", look.LookInfo.Face);
		Assert.Equal(Green, look.LookInfo.EyeColor);

		// A few frames let the studio redraw the figure from the look.
		EngineLoop.Run(3);
		var figure = Scene.Studio.GetComponentInChildren<Face>();
		Assert.False(figure.IsFace);
		// The studio draws the figure form (IsFace false), so the variant's Figure sprite is
		// expected.
		AssertFace(figure, 1, false, 2, 0, 2, 0);
		Assert.Equal(Green, EyeTint(figure));

		// The stored values are read from saved user data right after this call, so the store has
		// finished by the time Subscribe returns.
		Registry.GetService<WardrobeObserver>().Entity.StoreLook(look).Subscribe(_ => { });
		var stored = XmlUserData.Create().CurrentLookInfo;
		Assert.Equal(" 2 0 2 0 1", stored.Face);
		Assert.Equal(Green, stored.EyeColor);
	}

	[Fact]
	public void AFaceEditedOnACurrentLookNotYetStoredIsStoredAndPublishedWithItsGarments()
	{
		// Saved before the scene starts, so the wardrobe loads one published look and later ids
		// start above it.
		new XmlUserData { LastId = 10001, LookList = new[] { new Protocol.WardrobeLookInfo { Id = new Protocol.Id(10000), DataId = "Figures/Figure58", Published = true } } }.Save();
		Editor();
		// Entered without Enter(), so the editor works on the look as loaded, with no face code
		// set by the test.
		screen.GoToState();
		EngineLoop.RunSeconds(0.5f);
		Click(nextNose);
		Click(eyeColour);
		Scene.Studio.GoToState();
		EngineLoop.RunSeconds(0.5f);
		string face = look.LookInfo.Face;
		var eyes = look.LookInfo.EyeColor;
		var shirt = Registry.GetService<WardrobeObserver>().Entity.ClothesInventory.Items.Single(x => x.Data.Id == "Clothes/studio_shirt");
		look.SetClothesEntity(shirt);
		Click(Scene.Studio.GetComponentsInChildren<Transform>().Single(x => x.name == "Approve").gameObject);
		EngineLoop.RunSeconds(0.5f);
		Click(Scene.Evaluation.GetComponentsInChildren<Transform>().Single(x => x.name == "Publish").gameObject);
		var saved = XmlUserData.Create();
		foreach (var stored in new[] { saved.CurrentLookInfo, saved.LookList.Last() })
			Assert.Equal(new object[] { face, eyes, shirt.ClothesInfo.Id }, new object[] { stored.Face, stored.EyeColor, stored.ClothesIds.Single() });
		// Confirms the eye colour tool actually reached the look, so the equality above is not
		// just null against null.
		Assert.NotNull(eyes);
	}

	[Fact]
	public void AGeneratedFaceKeepsItsEyeColourWhenTheLookIsDrawnAgain()
	{
		Studio();
		var tint = EyeTint(Scene.Studio.GetComponentInChildren<Face>());
		// The generated face's eye tint is the one recorded in the look.
		Assert.Equal(tint, look.LookInfo.EyeColor);
		Assert.Equal(tint, EyeTint(lookCreation.CreateLookGameObject(look).GetComponentInChildren<Face>()));
	}

	[Fact]
	public void AFaceCodeReadsBackAsTheSameFaceAndABadCodeGivesNoFace()
	{
		faces = Scene.Faces();
		// Each creator builds variant 1 full faces under its own parent from the given items.
		Func<string, ItemManager, CreateFace> creator = (name, items) => Prefab.Add<CreateFace>(name, null,
			"parent", Prefab.Object(name + "Faces", null).transform, "ItemManager", items, "index", 1, "isFullFace", true);
		var first = creator("CreateFace", faces);
		var second = creator("CreateFace2", faces);
		var code = Scene.Text("Code", null);
		// SaveFace writes the first creator's face as a code into the text and reads that code
		// back into both creators.
		var save = Prefab.Add<SaveFace>("SaveFace", null, "CreateFace", first, "CreateFace2", second, "serializedLine", code, "ItemManager", faces);
		for (var i = 0; i < 5; i++)
		{
			first.Create();
			var made = first.face;
			save.Save();
			save.Deserialize();
			foreach (var read in new[] { first.face, second.face })
			{
				// Reading back builds new face objects whose four part items match the original.
				Assert.NotSame(made, read);
				Assert.Equal(new[] { made.Nose.item, made.Eyebrows.item, made.Eyes.item, made.Lips.item }, new[] { read.Nose.item, read.Eyebrows.item, read.Eyes.item, read.Lips.item });
				Assert.Equal(1, read.ItemIndex);
			}
		}

		// A face whose parts are not in the list codes them as -1, which reads back as no face.
		var stranger = creator("Stranger", Scene.Faces());
		stranger.Create();
		var kept = first.face;
		foreach (var bad in new[] { FaceFactory.Save(stranger.face, faces), " 1 0 x 0 1" })
		{
			code.text = bad;
			save.Deserialize();
			// Neither bad code replaces the face the first creator already holds.
			Assert.Same(kept, first.face);
		}
		Assert.Equal(" -1 -1 -1 -1 1", FaceFactory.Save(stranger.face, faces));
		// A code with four numbers instead of five gives no face.
		Assert.Null(FaceFactory.Deserialize(" 1 0 0 1", faces, true));
		// The count covers every bad code tried in this test.
		Assert.Equal(5, Log.Count(l => l == "Warning: Incorrect data for deserialization"));
	}

	[Fact]
	public void TheFiguresEyesCloseAndOpenOnItsAnimator()
	{
		Studio();
		var eyes = Scene.Studio.GetComponentInChildren<FaceView>();
		Assert.Single(eyes.FirstFrame.transform.Cast<Transform>());
		// The second frame holds the half-closed and fully closed eye images in that order.
		Assert.Equal(new[] { "EyeInfos/Figure58_half_closed", "EyeInfos/Figure58_full_closed" }, eyes.SecondFrame.transform.Cast<Transform>().Select(t => t.name));
		var animator = eyes.GetComponent<Animator>();

		var close = ScriptableObject.CreateInstance<CloseEyesBehaviour>();
		animator.SetBool("Open", true);
		// Entering the close state sets Close and clears Open.
		close.OnStateEnter(animator, new AnimatorStateInfo(), 0);
		Assert.True(animator.GetBool("Close"));
		Assert.False(animator.GetBool("Open"));

		// Open waits a random 0.5 to 1 s from its entry, counted in frames.
		var open = ScriptableObject.CreateInstance<OpenEyesBehaviour>();
		Prefab.Set(open, "minNextFrame", 0.5f, "maxNextFrame", 1f);
		open.OnStateEnter(animator, new AnimatorStateInfo(), 0);
		Assert.False(animator.GetBool("Close"));
		// Twenty updates are short of even the 0.5 s minimum, while sixty pass the 1 s maximum,
		// whatever wait was drawn.
		for (var i = 0; i < 20; i++)
			open.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
		Assert.False(animator.GetBool("Open"));
		for (var i = 0; i < 40; i++)
			open.OnStateUpdate(animator, new AnimatorStateInfo(), 0);
		Assert.True(animator.GetBool("Open"));
	}
}
