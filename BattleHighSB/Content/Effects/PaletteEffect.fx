// Palette swap for the fighters (BHMatch.DrawFighter). The sprite's red channel plus offset
// picks the palette column; index (palette row / palette height) picks the row.

sampler SpriteSampler : register(s0);

texture PaletteTexture;
sampler PaletteSampler = sampler_state
{
    Texture = <PaletteTexture>;
    MinFilter = Point;
    MagFilter = Point;
    MipFilter = Point;
    AddressU = Clamp;
    AddressV = Clamp;
};

float index;
float offset;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 sprite = tex2D(SpriteSampler, texCoord);
    float4 swapped = tex2D(PaletteSampler, float2(sprite.r + offset, index));

    return float4(swapped.rgb, swapped.a * sprite.a) * color;
}

technique Technique1
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}
