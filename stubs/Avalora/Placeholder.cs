namespace Avalora { }
