namespace sld3DExpExchangeAddin
{
  public enum BackDialogStyle
  {
    /// <summary>
    /// FadedScreen and FadedApplication take values 1 and 2 implicitly.
    /// </summary>
    None = 0,
    FadedScreen,
    FadedApplication
  }
}
