using System;
using Model;

/// <summary>
/// Owns the current model; observers follow it through ModelChanged.
/// </summary>
[Service(typeof(ModelService))]
public class ModelService : Service
{
	public event Action<IModel> ModelChanged;

	public IModel CurrentModel { get; private set; }

	protected override void Awake()
	{
		CurrentModel = new ModelImpl();
		ModelChanged.Dispatch(CurrentModel);
		base.Awake();
	}
}
