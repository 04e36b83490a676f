namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public enum MobileKonturFiasAddressObjectLevel
    {
        None = 0, // неизвестный тип
        Region = 1, // Регион
        AutonomousCounty = 2, // Автономный округ
        MunicipalDistrict = 3, // Муниципалитет
        District = 4, // Район
        UrbanSettlement = 5, // Городское/сельское поселение
        City = 6, // Город
        IntracityArea = 7, // Внутригородская территория
        Settlement = 8, // Населённый пункт
        PlanningStructure = 9, // Элемент планировочной структуры
        Street = 10, // Улица

        Stead = 11, // Земельный участок
        Building = 12, // Здание
        Room = 13, // Квартира
        ExtraArea = 14, // Дополнительная территория
        ExtraAreaStreet = 15, // Улица в дополнительной территории
        House = 16, // Дом
    }
}
