// Stand-in for Railloader, the mod loader: the types that a mod's plugin is built on.
using UI.Builder;

namespace Railloader;

public abstract class PluginBase
{
    public virtual void OnEnable() { }
}

public interface IModTabHandler
{
    void ModTabDidOpen(UIPanelBuilder builder);
    void ModTabDidClose();
}

public interface IModdingContext
{
    /// <summary>The settings saved under <paramref name="id"/>, or null when nothing is saved.</summary>
    T LoadSettingsData<T>(string id) where T : class;
    void SaveSettingsData<T>(string id, T data);
}

public interface IModDefinition
{
    string Id { get; }
}
