namespace UtilsLibrary { }
