/* Stand-in for the sound engine plug-in's native side of SoundManaged: the plug-in object and the
   managed module's start and stop, which it keeps count of. Built into libSoundManaged.so. */

typedef struct
{
    int initialized;
    int init_count;
    int deinit_count;
} SoundEnginePlugin;

static SoundEnginePlugin g_plugin;

SoundEnginePlugin *GetEnginePlugin_SoundEnginePlugin(void)
{
    return &g_plugin;
}

void InitManagedModule(SoundEnginePlugin *plugin)
{
    plugin->initialized = 1;
    plugin->init_count++;
}

void DeInitManagedModule(SoundEnginePlugin *plugin)
{
    plugin->initialized = 0;
    plugin->deinit_count++;
}
