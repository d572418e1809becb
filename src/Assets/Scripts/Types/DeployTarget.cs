namespace Melvator.Types
{
    public enum DeployTarget
    {
        NONE,
        EDITOR,
        DEV,
        QA,
        QA_GLOBAL,
        QA_GLOBAL_PUB,
        CBT,
        PRODUCTION,
        PRODUCTION_GLOBAL,
        PRODUCTION_GLOBAL_PUB,
    }
}
